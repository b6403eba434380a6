/*
 * Runs the quote detail page's batch recalculations. Each handler reads a packed setting string
 * from a hidden field and turns the checked grid rows into a comma-separated list of line numbers;
 * an empty list stands for all lines of the quote. It then hands the quote ID, that list and the
 * parsed flags to the quote calculation helpers, or runs UPDATE statements on XLXSBJDMX directly.
 * The batch handler first runs the rate handlers, then feeds each three-part factor group through
 * the single factor handler by writing the group back into txtPLSZYZList. Each recalculation that
 * goes ahead ends with btnOnlyRefresh_Click, so the grid is reloaded from the stored results even
 * when an error message was shown.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.XML;
using BraraRia.N_MISPROAS.SysData;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单datail
    /// </summary>
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// 重新计算报价明细的调整金额
        /// </summary>
        private void TZBJByModule(string value)
        {
            int iRowNum;
            string sXH;
            // CheckedRows is a comma-separated list of grid row indexes. Each index is looked up
            // to get the stored line number XLXSBJDMX_XH of that row, and rows whose line number
            // is empty or "0" are left out of the list.
            string[] sRaw = QuoteDetailGrid.CheckedRows.Split(',');
            string sBJDXHList = "";
            foreach (string row in sRaw)
            {
                iRowNum = CMISproConvert.StrToInt(row.Trim());
                sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", iRowNum);
                if (!sXH.Equals("") && !sXH.Equals("0"))
                {
                    sBJDXHList = sBJDXHList + sXH + ",";
                }
            }
            // Drops the trailing comma, so checked rows holding line numbers 3 and 7 give "3,7".
            // When nothing usable is checked, the list stays empty and is still passed on to the
            // dialog.
            sBJDXHList = sBJDXHList.TrimEnd(',');

            // The value is a module ID. The target page becomes
            // ../components/<ClassId>/<PageFile>, and if the module or its MacInfo is not found
            // the method returns without opening any dialog.
            string sURL = "../components/";
            ModuleInfo objModule = MacInfoUtils.GetModuleInfo(CMISproConvert.StrToInt(value));
            if (objModule != null && objModule.MacInfo != null)
            {
                sURL = sURL + objModule.MacInfo.ClassId + "/" + objModule.PageFile;
            }
            else return;

            // Collects the quote header fields, with each one trimmed, so the module page works on
            // the same quote, category, organisation, date and customer settings that the page
            // currently shows.
            TPageParams oPageParams = new TPageParams();
            oPageParams.UrlPath = sURL;
            oPageParams.AddString("BJDID", txtBJDID.Text.Trim());
            oPageParams.AddInt("iXSWS", SalesDecimalPlaces);
            oPageParams.AddString("BJDXH", sBJDXHList);
            oPageParams.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
            oPageParams.AddString("JGBID", InstitutionCombo.SelectedValue.Trim());
            oPageParams.AddString("BJRQ", QuoteDate.Text);
            oPageParams.AddString("JGCIDS", ClassIdList.Text.Trim());
            oPageParams.AddString("BJLY", txtBJLY.Text.Trim());
            oPageParams.AddString("JSBLFS", SettlementMethod.Text.Trim());
            oPageParams.AddString("XSQYID", SalesAreaCombo.SelectedValue.Trim());
            oPageParams.AddString("PJLX", BillTypeComboBox.SelectedValue.Trim());
            oPageParams.AddString("FKQXNR", PaymentTermCombo.SelectedValue.Trim());
            oPageParams.AddString("HSBZ", BaseQuoteCheck.Checked ? "Y" : "N");

            // Category settings are read once here and supply the Y/N switches and the material,
            // fee and decimal settings added below.
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            // The category's factor settings are loaded only when BjdFactorBox is empty, and they
            // are then kept in these page fields so later calls reuse them. Clearing BjdFactorBox
            // forces a reload. Each key read below must exist in the returned dictionary, or the
            // indexer throws.
            if (BjdFactorBox.Text.Trim().Equals(""))
            {
                Dictionary<string, string> dicBJDYZ;
                dicBJDYZ = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                BjdFactorBox.Text = dicBJDYZ["BJDYZ"];
                txtTJYSList.Text = dicBJDYZ["TJYSList"];
                txtYZWPIDList.Text = dicBJDYZ["YZWPIDList"];
                txtReadOnlyYZ.Text = dicBJDYZ["ReadOnlyYZ"];
                txtZDWPIDList.Text = dicBJDYZ["ZDWPIDList"];
                ApprovalFactorIdBox.Text = dicBJDYZ["PFYZ"];
                BomFactorBox.Text = dicBJDYZ["BTYZ"];
                SalesAmountBox.Text = dicBJDYZ["XSJEYZ"];
            }
            oPageParams.AddString("BJDYZ", BjdFactorBox.Text.Trim());
            oPageParams.AddString("TJYSList", txtTJYSList.Text.Trim());
            oPageParams.AddString("YZWPIDList", txtYZWPIDList.Text.Trim());
            // Boolean category checks are passed as "Y"/"N" strings, while the string-valued
            // category settings are passed through as they are.
            oPageParams.AddString("XSLJ",oBJFLXX.HasAccessory()?"Y":"N");
            oPageParams.AddString("XSJJ",oBJFLXX.XSJGBJJChecked()?"Y":"N");
            oPageParams.AddString("XSJCL", oBJFLXX.HasBaseMaterial()?"Y":"N");
            oPageParams.AddString("JCLLX", oBJFLXX.QuoteBaseMaterialType);
            oPageParams.AddString("TZCLHQ", oBJFLXX.InvestMaterialFetch);
            oPageParams.AddString("XSBJDHQLJ", oBJFLXX.HasQuoteAcquirePath()?"Y":"N");
            oPageParams.AddString("XSLJJCL",oBJFLXX.HasAccessoryMaterial()?"Y":"N");
            oPageParams.AddString("XSJSJ", oBJFLXX.HasCalcFormula()?"Y":"N");
            oPageParams.AddString("LJJCLLX", oBJFLXX.AccessoryMaterialType);
            oPageParams.AddString("XSTZJG", oBJFLXX.ShowInvestProductQuote);
            oPageParams.AddString("XSTZZDXJ", oBJFLXX.ShowInvestMinSub);
            oPageParams.AddString("XSTZJE", oBJFLXX.ShowInvestQuoteAmount);
            oPageParams.AddString("BJDHQLY", oBJFLXX.QuoteAcquireSource);
            oPageParams.AddString("TBJCLID", oBJFLXX.SubstituteMaterialId);
            oPageParams.AddString("LBJCLID", oBJFLXX.LinkedMaterialId);
            // The CopperPrice and AluminumPrice values are sent as text produced by ToString on
            // their Value.
            oPageParams.AddString("TJ", CopperPrice.Value.ToString());
            oPageParams.AddString("LJ", AluminumPrice.Value.ToString());
            oPageParams.AddString("CPBJMRXSWS", oBJFLXX.ProductQuoteDecimals);
            oPageParams.AddString("JYF", oBJFLXX.ProcessingFee);
            oPageParams.AddString("YSJDID", BudgetNodeCombo.SelectedValue.Trim());
            oPageParams.AddString("GYSID", SupplierCombo.SelectedValue.Trim());
            oPageParams.AddString("YFWLID", oBJFLXX.OutsourcedItemId);
            oPageParams.AddString("BJHYF", oBJFLXX.QuoteShippingFee);


            // Opens the module page in a dialog for the same module ID and passes btnRefresh1's
            // client ID along with the parameters.
            OpenModuleDialog(CMISproConvert.StrToInt(value), oPageParams, btnRefresh1.ClientID);
        }

        /// <summary>
        ///     批量调整明细行的要执行的文件
        /// </summary>
        protected void btnRefreshBJPLTJ_Click(object sender, EventArgs e)
        {
            // The list is copied before anything runs, because the loop below overwrites
            // txtPLSZYZList with one group at a time and the field ends up holding only the last
            // group.
            string sLst = txtPLSZYZList.Value;
            // The upward and downward rate adjustments run first, each only when its field is
            // neither empty nor "0". The factor groups are then applied on top of their results.
            if (!UpwardRateField.Value.Equals("") && !UpwardRateField.Value.Equals("0"))
            {
                btnRefreshBJSF_Click(null, null);
            }
            if (!DownwardRateField.Value.Equals("") && !DownwardRateField.Value.Equals("0"))
            {
                btnRefreshBJXF_Click(null, null);
            }
            if (!sLst.Equals(""))
            {
                // Empty pieces are removed before grouping, so the groups are counted over the
                // non-empty pieces only.
                string[] sRaw = sLst.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                // Every third piece closes a group, and that group is sent through the single
                // factor handler. For "A|1|Y|B|2|N" the groups are "A|1|Y" and then "B|2|N".
                // Leftover pieces that do not make a full group of three are ignored.
                for (int i = 1; i <= sRaw.Length; i++)
                {
                    if (i % 3 == 0)
                    {
                        txtPLSZYZList.Value = sRaw[i - 3] + "|" + sRaw[i - 2] + "|" + sRaw[i - 1];
                        btnRefreshBJDYZ_Click(null, null);
                    }
                }
            }
        }
        /// <summary>
        ///     报价单计算公式重算
        /// </summary>
        protected void btnRefreshBJDYZ_Click(object sender, EventArgs e)
        {
            // With no factor setting in txtPLSZYZList, the click does nothing.
            if (!txtPLSZYZList.Value.Trim().Equals(""))
            {
                string sBJDXHList = "";
                // "N" means only the checked rows are affected. Any other value leaves the list
                // empty, which the calculation treats as all lines of the quote. Line numbers that
                // are empty or "0" are skipped; if none is left, nothing is recalculated.
                if (txtPLSZAll.Value.Trim().Equals("N"))
                {
                    string[] sRaw = QuoteDetailGrid.CheckedRows.Split(',');
                    foreach (string row in sRaw)
                    {
                        int iRowNum = CMISproConvert.StrToInt(row.Trim());
                        string sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", iRowNum);
                        if (!sXH.Equals("") && !sXH.Equals("0"))
                        {
                            sBJDXHList = sBJDXHList + sXH + ",";
                        }
                    }
                    sBJDXHList = sBJDXHList.TrimEnd(',');
                    if (sBJDXHList.Equals(""))
                        return;
                }
                // This handler always takes the non-combined path (false), so field 1 of the
                // setting is read as a single number.
                DoRefreshBJDYZClick(sBJDXHList, false);
            }
        }

        /// <summary>
        /// Ignores the checked rows and recalculates all lines of the quote with a single-number
        /// setting.
        /// </summary>
        protected void btnRefreshYFYZ1_Click(object sender, EventArgs e)
        {
            if (!txtPLSZYZList.Value.Trim().Equals(""))
                DoRefreshBJDYZClick("", false);
        }
        /// <summary>
        /// Ignores the checked rows and recalculates all lines of the quote with the combined
        /// setting, where field 1 holds two numbers separated by ';'.
        /// </summary>
        protected void btnRefreshYFYZ2_Click(object sender, EventArgs e)
        {
            if (!txtPLSZYZList.Value.Trim().Equals(""))
                DoRefreshBJDYZClick("", true);
        }
        /// <summary>
        /// Does the same as btnRefreshYFYZ2_Click: all lines of the quote, combined setting.
        /// </summary>
        protected void btnRefreshYFYZ3_Click(object sender, EventArgs e)
        {
            if (!txtPLSZYZList.Value.Trim().Equals(""))
                DoRefreshBJDYZClick("", true);
        }
        /// <summary>
        /// 报价单计算公式重算的处理过程
        /// </summary>
        /// <param name="sBJDXHList"></param>
        /// <param name="bTLCP"></param>
        private void DoRefreshBJDYZClick( string sBJDXHList, bool bTLCP)
        {
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            TDatabase oRealDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oRealDB);
            string sBJDID = txtBJDID.Text.Trim();
            string sPLSZ1 = txtPLSZYZList.Value.Trim();
            // The expected setting is "<code>|<value>|<flags>". The code in field 0 is passed on
            // unchanged, and the value in field 1 is read differently depending on bTLCP. At least
            // three '|' fields are required.
            string[] sRaw1 = sPLSZ1.Split(new char[] { '|' });
            string sCPBJ = sRaw1[0].Trim();
            double dZJ, dTLZJ, dFJG;
            dZJ = 0;
            dTLZJ = 0;
            dFJG = 0;
            string sTDTGSCLID, sLDTGSCLID, sMATERIAL;
            sTDTGSCLID = "";
            sLDTGSCLID = "";
            sMATERIAL = "";
            // In combined mode, field 1 is "<total>;<extra>", for example "12.5;3" gives
            // dTLZJ=12.5 and dFJG=3. The top and lower part material IDs are then taken from the
            // quote configuration of module 100860063.
            if (bTLCP)
            {
                dTLZJ = CMISproConvert.StrToFloat(sRaw1[1].Split(new char[] { ';' })[0]);
                dFJG = CMISproConvert.StrToFloat(sRaw1[1].Split(new char[] { ';' })[1]);
                QuoteSettings oPZ = XLBJDUtils.GetQuoteConfigByMdId(100860063);
                if (!string.IsNullOrEmpty(oPZ.TopPartsMaterialId)) sTDTGSCLID = oPZ.TopPartsMaterialId;
                if (!string.IsNullOrEmpty(oPZ.LowerPartsMaterialId)) sLDTGSCLID = oPZ.LowerPartsMaterialId;
                // Joins the two material IDs and strips stray commas, so "M1" and "" give "M1",
                // and two empty IDs give "".
                sMATERIAL = sTDTGSCLID + "," + sLDTGSCLID;
                sMATERIAL = sMATERIAL.TrimStart(',');
                sMATERIAL = sMATERIAL.TrimEnd(',');
            }
            else
                dZJ = CMISproConvert.StrToFloat(sRaw1[1]);
            // Field 2 holds comma-separated Y flags. A single entry sets only bDKZJ, while more
            // than one entry requires three entries, read as bDKZJ, bWGCP and bNWGCP. Any value
            // other than "Y" counts as false.
            string[] sRaw2 = sRaw1[2].Trim().Split(',');
            bool bDKZJ = sRaw2[0].Equals("Y") ? true : false;
            bool bWGCP = false;
            bool bNWGCP = false;
            if (sRaw2.Length > 1)
            {
                bWGCP = sRaw2[1].Equals("Y") ? true : false;
                bNWGCP = sRaw2[2].Equals("Y") ? true : false;
            }
            string sErrMsg = "";
            
            // When txtPLSZJMBGS has a value, it is stored on the selected lines first, and the
            // recalculation then runs with an empty user-ID argument. Otherwise the category's
            // SimplifiedReportUserId is passed in that position.
            if (!this.txtPLSZJMBGS.Value.Equals(""))
            {
                XLBJDUtils.UpdateJMBGS(sBJDID, sBJDXHList, this.txtPLSZJMBGS.Value);
                PLTJ_BJDYZ(sBJDXHList, 0, sBJDID, sCPBJ, dZJ, bTLCP, sMATERIAL, sTDTGSCLID, dTLZJ,
                    sLDTGSCLID, dFJG, bDKZJ, bWGCP, bNWGCP, "", CurSession.UserId, CurSession.UserName,
                 GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"), ref sErrMsg);
            }
            else
            {
                PLTJ_BJDYZ(sBJDXHList, 0, sBJDID, sCPBJ, dZJ, bTLCP, sMATERIAL, sTDTGSCLID, dTLZJ,
                    sLDTGSCLID, dFJG, bDKZJ, bWGCP, bNWGCP,
                    oBJFLXX.SimplifiedReportUserId, CurSession.UserId, CurSession.UserName,
                GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"), ref sErrMsg);
            }
            // Calculation errors come back through sErrMsg rather than as exceptions. They are
            // shown to the user, but the grid refresh after them still runs.
            if (!sErrMsg.Equals(""))
            {
                ShowMessage(sErrMsg);
            }
            // Reloads the page data so the grid shows the recalculated values.
            btnOnlyRefresh_Click(null, null);
          
        }
        /// <summary>
        /// 报价数量的刷新处理过程
        /// </summary>
        protected void btnRefreshBJSL_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            string sBJDID = txtBJDID.Text.Trim();
            string sBJFLID = CategoryCombo.SelectedValue.Trim();
            // The expected format of txtBJSL is "<quantity>|<D>,<W>,<N>", for example "100|Y,N,N".
            // All three flags must be present, and only "Y" counts as true.
            string sPLSZ1 = txtBJSL.Value.Trim();
            string sBJSL = sPLSZ1.Split('|')[0];
            string[] sRaw2 = txtBJSL.Value.Trim().Split('|')[1].Split(',');
            bool bDKZJ = sRaw2[0].Equals("Y") ? true : false;
            bool bWGCP = sRaw2[1].Equals("Y") ? true : false;
            bool bNWGCP = sRaw2[2].Equals("Y") ? true : false;
            string sJCL_BJJCLLX = oBJFLXX.QuoteBaseMaterialType;
            string sJCL_LJJCLLX = oBJFLXX.AccessoryMaterialType;
            TDatabase oRealDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oRealDB);
            string sBJDXHList = "";
            // "N" limits the change to the checked lines. Any other value leaves the list empty,
            // and the empty list stands for every line of the quote.
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                // When the grid has no checkbox column, no rows are checked or none of them has a
                // line number yet, nothing is changed. This prevents the empty list from meaning
                // "all lines". Unlike the factor recalculation, "0" line numbers are not filtered
                // out here.
                bool bSFXZ = QuoteDetailGrid.CheckBox;
                string sXZ = QuoteDetailGrid.CheckedRows;
                if (!bSFXZ || string.IsNullOrEmpty(sXZ))
                {
                    return;
                }
                string[] sRaw = sXZ.Split(',');
                foreach (string row in sRaw)
                {
                    int iRowNum = CMISproConvert.StrToInt(row.Trim());
                    string sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", iRowNum);
                    sBJDXHList = sBJDXHList + sXH + ",";
                }
                sBJDXHList = sBJDXHList.TrimEnd(',');
                if (sBJDXHList.Equals(""))
                    return;
                
            }
            string sErrMsg;
            sErrMsg = "";
            // Passes the quantity as a number, a start line of 0 and the flags to the quantity
            // recalculation. Any message it returns is shown, and the refresh after it still runs.
            XLBJDCalcUtils.CalcWithBJSLChange(oRealDB, oSQL, CMISproConvert.StrToFloat(sBJSL), sBJDID,
                0, sBJDXHList, bDKZJ, bWGCP, bNWGCP,
                GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                CurSession.UserId, CurSession.UserName, ref sErrMsg);
            
            if (!sErrMsg.Equals(""))
            {
                ShowMessage(sErrMsg);
            }
            btnOnlyRefresh_Click(null, null);

        }
        /// <summary>
        /// 集团报账变动的报价单变动调整
        /// </summary>
        protected void btnRefreshJGBBJTZ_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            string sBJDID = txtBJDID.Text.Trim();
            string sBJFLID = CategoryCombo.SelectedValue.Trim();
            // The expected format of txtJGBBJTZ is "<amount>|<D>,<W>,<N>". The amount is added to
            // the existing value rather than replacing it.
            string sPLSZ1 = txtJGBBJTZ.Value.Trim();
            string sJGBBJ = sPLSZ1.Split('|')[0];
            string[] sRaw2 = txtJGBBJTZ.Value.Trim().Split('|')[1].Split(',');
            bool bDKZJ = sRaw2[0].Equals("Y") ? true : false;
            bool bWGCP = sRaw2[1].Equals("Y") ? true : false;
            bool bNWGCP = sRaw2[2].Equals("Y") ? true : false;
            string sJCL_BJJCLLX = oBJFLXX.QuoteBaseMaterialType;
            string sJCL_LJJCLLX = oBJFLXX.AccessoryMaterialType;
            TDatabase oRealDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oRealDB);
            string sBJDXHList = "";
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                // As in the quantity handler, an unusable selection returns before any update, so
                // an empty list is never taken to mean all lines.
                bool bSFXZ = QuoteDetailGrid.CheckBox;
                string sXZ = QuoteDetailGrid.CheckedRows;
                if (!bSFXZ || string.IsNullOrEmpty(sXZ))
                {
                    return;
                }
                string[] sRaw = sXZ.Split(',');
                foreach (string row in sRaw)
                {
                    int iRowNum = CMISproConvert.StrToInt(row.Trim());
                    string sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", iRowNum);
                    sBJDXHList = sBJDXHList + sXH + ",";
                }
                sBJDXHList = sBJDXHList.TrimEnd(',');
                if (sBJDXHList.Equals(""))
                    return;
            }

            // 集团报价
            oSQL.Clear();

            // Adds the amount to each matched line's group quote, so 100 with an input of 5
            // becomes 105 and an input of -5 gives 95. It also stamps the server time and sets the
            // adjusted flag to 'Y'.
            oSQL.Add(" UPDATE XLXSBJDMX SET XLXSBJDMX_JGBBJ=:pJGBBJ + XLXSBJDMX_JGBBJ,XLXSBJDMX_JGBBJGXSJ=:pJGBBJGXSJ,XLXSBJDMX_JGBBJTZ='Y' ");
            oSQL.Add("  where XLXSBJDMX_BJDID=:pBJDID");
            oSQL.Add("    and XLXSBJDMX_XH>=:pstartBJDXH");
            // Extra filters narrow the rows. The selected line numbers limit which lines match. D
            // keeps only lines whose group quote is non-zero. W keeps only lines with WGCPBZ='Y',
            // and N keeps only the other lines. Setting both W and N therefore matches no row.
            if (!sBJDXHList.Equals(""))
                oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            if (bDKZJ)
                oSQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bNWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y' ");
            oSQL.ParamByName("pJGBBJ").Value = CMISproConvert.StrToFloat(sJGBBJ);
            oSQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
            oSQL.ParamByName("pBJDID").Value = sBJDID;
            // A start line number of 0 together with the >= condition lets every line number of
            // the quote through, so only the extra filters restrict the rows.
            oSQL.ParamByName("pstartBJDXH").Value = 0;
            oRealDB.ExecSQL(oSQL);

            string sErrMsg = "";
            // Recalculates the matched lines from the changed group quote, passing 1 where the
            // quantity path passes 0. An error is shown, but the marking update below still runs.
            XLBJDCalcUtils.CalcAfterBJDYZZChange(oRealDB, oSQL, sBJDID, 1, sBJDXHList,
                    bDKZJ, bWGCP,bNWGCP, "", DateTime.MinValue,
                    GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                    CurSession.UserId, CurSession.UserName, ref sErrMsg);
            if (!sErrMsg.Equals(""))
            {
                ShowMessage(sErrMsg);
            }
            
            oSQL.Clear();
            // Records 'JGBBJTZ' as the last adjustment operation of the lines, using the same
            // quote, line and flag filters as the amount update.
            oSQL.Add(" UPDATE XLXSBJDMX SET XLXSBJDMX_BJTJCZ='JGBBJTZ' ");
            oSQL.Add("  where XLXSBJDMX_BJDID=:pBJDID");
            oSQL.Add("    and XLXSBJDMX_XH>=:pstartBJDXH");
            if (!sBJDXHList.Equals(""))
                oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            if (bDKZJ)
                oSQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bNWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y' ");
            oSQL.ParamByName("pJGBBJ").Value = CMISproConvert.StrToFloat(sJGBBJ);
            oSQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
            oSQL.ParamByName("pBJDID").Value = sBJDID;
            oSQL.ParamByName("pstartBJDXH").Value = 0;
            oRealDB.ExecSQL(oSQL);
            btnOnlyRefresh_Click(null, null);
        }
        /// <summary>
        /// 集团报账时集团报价设成0.0，重算
        /// </summary>
        protected void btnRefreshJGBBJSC_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            string sBJDID = txtBJDID.Text.Trim();
            string sBJFLID = CategoryCombo.SelectedValue.Trim();
            string sPLSZ1 = txtJGBBJTZ.Value.Trim();
            // Only the flag part of txtJGBBJTZ is read. Any amount in field 0 is ignored, because
            // this handler sets the group quote to zero.
            string[] sRaw2 = sPLSZ1.Split('|')[1].Split(',');
            bool bDKZJ = sRaw2[0].Equals("Y") ? true : false;
            bool bWGCP = sRaw2[1].Equals("Y") ? true : false;
            bool bNWGCP = sRaw2[2].Equals("Y") ? true : false;
            string sJCL_BJJCLLX = oBJFLXX.QuoteBaseMaterialType;
            string sJCL_LJJCLLX = oBJFLXX.AccessoryMaterialType;
            TDatabase oRealDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oRealDB);
            string sBJDXHList = "";
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                // "N" with no usable checked rows returns without changing anything. Outside "N"
                // mode the list stays empty and all lines of the quote are affected.
                bool bSFXZ = QuoteDetailGrid.CheckBox;
                string sXZ = QuoteDetailGrid.CheckedRows;
                if (!bSFXZ || string.IsNullOrEmpty(sXZ))
                {
                    return;
                }
                string[] sRaw = sXZ.Split(',');
                foreach (string row in sRaw)
                {
                    int iRowNum = CMISproConvert.StrToInt(row.Trim());
                    string sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", iRowNum);
                    sBJDXHList = sBJDXHList + sXH + ",";
                }
                sBJDXHList = sBJDXHList.TrimEnd(',');
                if (sBJDXHList.Equals(""))
                    return;
            }
            // 集团报价
            oSQL.Clear();

            // Sets the group quote of the matched lines to 0.0, stamps the server time and sets
            // the adjusted flag to 'Y'. The D, W and N filters work as they do in
            // btnRefreshJGBBJTZ_Click.
            oSQL.Add(" UPDATE XLXSBJDMX SET XLXSBJDMX_JGBBJ=0.0,XLXSBJDMX_JGBBJGXSJ=:pJGBBJGXSJ,XLXSBJDMX_JGBBJTZ='Y' ");
            oSQL.Add("  where XLXSBJDMX_BJDID=:pBJDID");
            oSQL.Add("    and XLXSBJDMX_XH>=:pstartBJDXH");
            if (!sBJDXHList.Equals(""))
                oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            if (bDKZJ)
                oSQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bNWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y' ");
            oSQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
            oSQL.ParamByName("pBJDID").Value = sBJDID;
            oSQL.ParamByName("pstartBJDXH").Value = 0;
            oRealDB.ExecSQL(oSQL);
            string sErrMsg = "";
            // Recalculates the affected lines after the reset. An error message is shown, but the
            // code carries on to the marking update and the refresh.
            XLBJDCalcUtils.CalcAfterBJDYZZChange(oRealDB, oSQL, sBJDID, 1, sBJDXHList,
                    bDKZJ, bWGCP, bNWGCP, "", DateTime.MinValue,
                    GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                    CurSession.UserId, CurSession.UserName, ref sErrMsg);
            if (!sErrMsg.Equals(""))
            {
                ShowMessage(sErrMsg);
            }
            
            oSQL.Clear();
            // Tags the lines with 'JGBBJTZ' as their last adjustment operation, using the same
            // filters as the reset, and then reloads the grid.
            oSQL.Add(" UPDATE XLXSBJDMX SET XLXSBJDMX_BJTJCZ='JGBBJTZ' ");
            oSQL.Add("  where XLXSBJDMX_BJDID=:pBJDID");
            oSQL.Add("    and XLXSBJDMX_XH>=:pstartBJDXH");
            if (!sBJDXHList.Equals(""))
                oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            if (bDKZJ)
                oSQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bNWGCP)
                oSQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y' ");
            oSQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
            oSQL.ParamByName("pBJDID").Value = sBJDID;
            oSQL.ParamByName("pstartBJDXH").Value = 0;
            oRealDB.ExecSQL(oSQL);
            btnOnlyRefresh_Click(null, null);
        }
    }
}
