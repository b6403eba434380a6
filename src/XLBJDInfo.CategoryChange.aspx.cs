/*
 * Handles a change of the CategoryCombo selection. It first reloads SalesAreaCombo for the chosen
 * category. Only on postback, it then copies the category's 异值 settings from XLBJDUtils into text
 * boxes and rebuilds the grid columns from them. In the 添加新单 or 修改单据 states it also recomputes the
 * TZYZ_ cells of every new detail row. After that it sets the layout, the reason controls,
 * attachment visibility and whether detail rows may be inserted, all keyed on the same
 * CategoryCombo value. On every call it finally resets BaseQuoteCheck, calls SetcbxJGBID and
 * refreshes the menu area.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Attributes;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
    {   
        /// <summary>
        /// The sales-area reload below runs on every call, postback or not. The query keeps areas
        /// whose XSQY_TYBZ is not 'Y' and that the selected XLXSBJFL row allows. A null or blank
        /// XLXSBJFL_XSQYIDS allows all areas; otherwise the list is wrapped in commas and matched
        /// as whole entries, e.g. '01,03' becomes ',01,03,', which matches area 01 (',01,') but not
        /// area 1. Single quotes in the selected value are doubled so it stays inside the SQL
        /// literal.
        /// </summary>
        protected void cbxBJFLID_SelectedIndexChanged(object sender, EventArgs e)
        {
            //重新加载销售区域信息begin
            TComboBox.SetComboBox("DBERP", SalesAreaCombo, string.Format(@"select XSQY_XSQYID,XSQY_XSQYMC from XSQY where isnull(XSQY_TYBZ,' ')<>'Y' 
                                                and exists(select 1 from XLXSBJFL where XLXSBJFL_BJFLID='{0}'
                                                          and (isnull(XLXSBJFL_XSQYIDS,' ')=' ' or ','||rtrim(XLXSBJFL_XSQYIDS)||',' like '%,'||rtrim(XSQY_XSQYID)||',%')
                                                          ) order by XSQY_XSQYID", this.CategoryCombo.SelectedValue.Trim().Replace("'", "''")), true);
            
            //重新加载销售区域信息end

            if (IsPostBack)
            {
                //异步回调
                Dictionary<string, string> YZInfo = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                // Each indexer throws KeyNotFoundException if GetBJDYZ leaves out that key, so all
                // ten keys must be present. The boxes written here are what the rest of this
                // method reads back, e.g. BjdFactorBox for the columns to reset and txtTJYSList
                // for which 异值 groups to compute.
                BjdFactorBox.Text = YZInfo["BJDYZ"];
                txtTJYSList.Text = YZInfo["TJYSList"];
                txtYZWPIDList.Text = YZInfo["YZWPIDList"];
                txtReadOnlyYZ.Text = YZInfo["ReadOnlyYZ"];
                txtZDWPIDList.Text = YZInfo["ZDWPIDList"];
                ApprovalFactorIdBox.Text = YZInfo["PFYZ"];
                BzApprovalFactorIdBox.Text = YZInfo["BZPFYZ"];
                BomFactorBox.Text = YZInfo["BTYZ"];
                SalesAmountBox.Text = YZInfo["XSJEYZ"];
                FsFactorBox.Text = YZInfo["FSYZ"];

                // Gets the five lists just stored, trimmed, so it has to run after the boxes above
                // are filled.
                ReBuildYZColByBJFL(BjdFactorBox.Text.Trim(), txtTJYSList.Text.Trim(), txtYZWPIDList.Text.Trim(), txtReadOnlyYZ.Text.Trim(), txtZDWPIDList.Text.Trim());

                // Recalculation touches only QuoteDetailGrid.NewRows and only in the 添加新单 or 修改单据
                // states. In any other state, or with no new rows, existing cells are left as they
                // are and CommitEdit is not called.
                if (QuoteDetailGrid.NewRows.Count > 0 && (ControlState == TControlState.添加新单 || ControlState == TControlState.修改单据))//只在新增 查询 修改 时 调用本段时 需加判断
                {
                    foreach (GridViewRow row in QuoteDetailGrid.NewRows)
                    {
                        // Each row's detail fields are read once here and passed, in differing
                        // argument orders, to the XLBJDUtils 异值 calls below.
                        string WGCPBZ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_WGCPBZ", row).Trim();
                        string JLDW = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JLDW", row).ToString().Trim();
                        // Option1 is the BJU003 option of the XSBJ module, passed unchanged to
                        // every 异值 call for this row.
                        string Option1 = GetOption((int)T_XLYWMK.XSBJ, "BJU003");
                        string HXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLXHID", row).ToString().Trim();
                        string GG = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLGGID", row).ToString().Trim();
                        string BZ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLBZID", row).ToString().Trim();
                        string DYDJID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_DYDJID", row).ToString().Trim();
                        string YSID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLYSID", row).ToString().Trim();
                        // BJSL is parsed with CMISproConvert.StrToFloat. When it is 0, groups 2,
                        // 3, E, G, F, H, K, L and 6 make no call and write nothing, so their
                        // columns keep the value left by the reset or by an earlier group. Groups
                        // 空, 1, 4, 5, 7, 8, 9, A, B, C, D and EC1 to EC3 run regardless of BJSL.
                        double BJSL = CMISproConvert.StrToFloat(QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSL", row).ToString().Trim());
                        string strING;
                        //根据调整异值排序填充默认到各个列中
                        foreach (string strYZ in this.BjdFactorBox.Text.Split(','))
                        {
                            string strYZID = strYZ;
                            // BjdFactorBox holds comma-separated entries whose part before '|'
                            // names a column. Each such TZYZ_ cell is reset to "0" before any
                            // group writes, e.g. 'A01|x,B02|y' resets TZYZ_A01 and TZYZ_B02. An
                            // entry without '|' is used whole.
                            QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strYZID.Split('|')[0], "0");
                        }
                        //每一行都按照明细的参数依次调用报价调异值的公式，同一列后面计算出的值会覆盖计算出来的值
                        //null异值
                        Dictionary<string, double> NullD = new Dictionary<string, double>();
                        // Each group is enabled by finding its code with a comma on both sides in
                        // txtTJYSList, so a code counts only where the stored list puts commas
                        // around it. For example, ',空,1,E,' enables the 空, 1 and E groups, while
                        // '1,E' enables none.
                        if (txtTJYSList.Text.Trim().Contains(",空,"))
                        {
                            // The 空 group passes WGCPBZ as a bool, true only for exactly "Y",
                            // followed by a fixed false.
                            NullD = XLBJDUtils.GetBJDYZZ0(CategoryCombo.SelectedValue.Trim(), WGCPBZ.Equals("Y"), false,
                                JLDW, Option1, HXH, GG, BZ, DYDJID, txtBJDID.Text.Trim());
                            foreach (string key in NullD.Keys)
                            {
                                strING = key;
                                // Values are written with double.ToString(), so the cell text
                                // follows the current culture's number format.
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, NullD[strING].ToString());
                            }
                        }
                        //CP异值
                        Dictionary<string, double> CPD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",1,"))//CP异值
                        {
                            // Group 1 alone takes BillTypeComboBox's value as its second argument.
                            CPD = XLBJDUtils.GetBJDYZZ1(CategoryCombo.SelectedValue.Trim(), BillTypeComboBox.SelectedValue.Trim(),
                                JLDW, Option1, HXH, GG, BZ, DYDJID, txtBJDID.Text.Trim());
                            foreach (string key in CPD.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, CPD[strING].ToString());
                            }
                        }
                        //EB异值
                        Dictionary<string, double> EBD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",2,"))
                        {
                            if (BJSL != 0)
                            {
                                EBD = XLBJDUtils.GetBJDYZZ2(CategoryCombo.SelectedValue.Trim(), DYDJID, BJSL, HXH, JLDW, Option1, GG, BZ, txtBJDID.Text.Trim());
                                foreach (string key in EBD.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EBD[strING].ToString());
                                }
                            }
                        }
                        //EC异值
                        Dictionary<string, double> ECD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",3,"))
                        {
                            if (BJSL != 0)
                            {
                                ECD = XLBJDUtils.GetBJDYZZ3(CategoryCombo.SelectedValue.Trim(), BJSL, HXH,
                                    GG, BZ, DYDJID, JLDW, Option1, txtBJDID.Text.Trim());
                                foreach (string key in ECD.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, ECD[strING].ToString());
                                }
                            }
                        }
                        //EE异值
                        Dictionary<string, double> EED = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",E,"))
                        {
                            if (BJSL != 0)
                            {
                                // The GG/HXH lookup is repeated inside each group that needs it.
                                // Its "ZXJM" text is converted with StrToFloat before use, and
                                // "XXJGID" is passed as text.
                                Dictionary<string, string> XXJGIDDic = XLBJDUtils.GetXXJGIDByXLGGID(GG, HXH);
                                EED = XLBJDUtils.GetBJDYZZE(CategoryCombo.SelectedValue.Trim(), HXH, DYDJID,
                                    CMISproConvert.StrToFloat(XXJGIDDic["ZXJM"]), BJSL, JLDW, Option1, GG, BZ, txtBJDID.Text.Trim());
                                foreach (string key in EED.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EED[strING].ToString());
                                }
                            }
                        }
                        //EG异值
                        Dictionary<string, double> EGD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",G,"))
                        {
                            if (BJSL != 0)
                            {
                                Dictionary<string, string> XXJGIDDic = XLBJDUtils.GetXXJGIDByXLGGID(GG, HXH);
                                // Group G passes both XXJGID and ZXJM but not GG or BZ.
                                EGD = XLBJDUtils.GetBJDYZZG(CategoryCombo.SelectedValue.Trim(), HXH, DYDJID, XXJGIDDic["XXJGID"], CMISproConvert.StrToFloat(XXJGIDDic["ZXJM"]), BJSL, JLDW, Option1, txtBJDID.Text.Trim());
                                foreach (string key in EGD.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EGD[strING].ToString());
                                }
                            }
                        }
                        //EF异值
                        Dictionary<string, double> EFD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",F,"))
                        {
                            if (BJSL != 0)
                            {
                                Dictionary<string, string> XXJGIDDic = XLBJDUtils.GetXXJGIDByXLGGID(GG, HXH);
                                // Group F passes XXJGID but not ZXJM, GG or BZ.
                                EFD = XLBJDUtils.GetQuoteTypeFValues(CategoryCombo.SelectedValue.Trim(), HXH, DYDJID, XXJGIDDic["XXJGID"], BJSL, JLDW, Option1, txtBJDID.Text.Trim());
                                foreach (string key in EFD.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EFD[strING].ToString());
                                }
                            }
                        }
                        //EH异值
                        Dictionary<string, double> EHD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",H,"))
                        {
                            if (BJSL != 0)
                            {
                                Dictionary<string, string> XXJGIDDic = XLBJDUtils.GetXXJGIDByXLGGID(GG, HXH);
                                // Group H passes the whole YSID text, while group D below passes
                                // only its part before '|'.
                                EHD = XLBJDUtils.GetBJDYZZH(CategoryCombo.SelectedValue.Trim(), HXH, DYDJID, YSID,
                                    CMISproConvert.StrToFloat(XXJGIDDic["ZXJM"]), BJSL, JLDW, Option1, txtBJDID.Text.Trim());
                                foreach (string key in EHD.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EHD[strING].ToString());
                                }
                            }
                        }
                        //EK异值
                        Dictionary<string, double> EKD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",K,"))
                        {
                            if (BJSL != 0)
                            {
                                // Group K passes BJSL right after the category; group L below puts
                                // BZ in that place.
                                EKD = XLBJDUtils.GetBJDYZZK(CategoryCombo.SelectedValue.Trim(), BJSL, JLDW, Option1, HXH, GG, BZ, DYDJID, txtBJDID.Text.Trim());
                                foreach (string key in EKD.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EKD[strING].ToString());
                                }
                            }
                        }
                        //EL异值
                        Dictionary<string, double> ELD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",L,"))
                        {
                            if (BJSL != 0)
                            {
                                ELD = XLBJDUtils.GetBJDYZZL(CategoryCombo.SelectedValue.Trim(), BZ, BJSL, JLDW, Option1, HXH, GG, DYDJID, txtBJDID.Text.Trim());
                                foreach (string key in ELD.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, ELD[strING].ToString());
                                }
                            }
                        }
                        //E4异值
                        Dictionary<string, double> E4D = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",4,"))
                        {
                            // Group 4 makes no BJSL check and passes neither BJSL nor any lookup
                            // value.
                            E4D = XLBJDUtils.GetBJDYZZ4(CategoryCombo.SelectedValue.Trim(), HXH,
                                JLDW, Option1, GG, BZ, DYDJID, txtBJDID.Text.Trim());
                            foreach (string key in E4D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, E4D[strING].ToString());
                            }
                        }
                        //E5异值
                        Dictionary<string, double> E5D = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",5,"))
                        {
                            // SalesAreaCombo was reloaded at the start of this method, so group 5
                            // receives the selection held after that reload.
                            string SY = XLBJDUtils.GetXXJGIDByXLGGID(GG, HXH)["ZXJM"];
                            E5D = XLBJDUtils.GetBJDYZZ5(CategoryCombo.SelectedValue.Trim(), SalesAreaCombo.SelectedValue.Trim(), HXH, BZ, DYDJID, CMISproConvert.StrToFloat(SY), JLDW, Option1, GG, txtBJDID.Text.Trim());
                            foreach (string key in E5D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, E5D[strING].ToString());
                            }
                        }
                        //E6异值
                        Dictionary<string, double> E6D = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",6,"))
                        {
                            if (BJSL != 0)
                            {
                                // Group 6 depends only on the category, BJSL, JLDW, Option1 and
                                // the bill id, not on the row's HXH, GG, BZ or DYDJID.
                                E6D = XLBJDUtils.GetBJDYZZ6(CategoryCombo.SelectedValue.Trim(), BJSL, JLDW, Option1, txtBJDID.Text.Trim());
                                foreach (string key in E6D.Keys)
                                {
                                    strING = key;
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, E6D[strING].ToString());
                                }
                            }
                        }
                        //E7异值
                        Dictionary<string, double> E7D = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",7,"))
                        {
                            // Group 7 makes no BJSL check but still passes both XXJGID and ZXJM
                            // from the lookup.
                            Dictionary<string, string> XXJGIDDic = XLBJDUtils.GetXXJGIDByXLGGID(GG, HXH);
                            E7D = XLBJDUtils.GetBJDYZZ7(CategoryCombo.SelectedValue.Trim(), HXH, DYDJID, XXJGIDDic["XXJGID"], CMISproConvert.StrToFloat(XXJGIDDic["ZXJM"]), JLDW, Option1, GG, BZ, txtBJDID.Text.Trim());
                            foreach (string key in E7D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, E7D[strING].ToString());
                            }
                        }
                        //E8异值
                        Dictionary<string, double> E8D = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",8,"))
                        {
                            // Group 8 adds the PaymentTermCombo selection to the row fields.
                            E8D = XLBJDUtils.GetBJDYZZ8(CategoryCombo.SelectedValue.Trim(), PaymentTermCombo.SelectedValue.Trim(), JLDW, Option1, HXH, GG, BZ, DYDJID, txtBJDID.Text.Trim());
                            foreach (string key in E8D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, E8D[strING].ToString());
                            }
                        }
                        //E9异值
                        Dictionary<string, double> E9D = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",9,"))
                        {
                            // Groups 9 and A differ from each other only in the order of the same
                            // row arguments.
                            E9D = XLBJDUtils.GetBJDYZZ9(CategoryCombo.SelectedValue.Trim(), HXH, DYDJID, JLDW, Option1, GG, BZ, txtBJDID.Text.Trim());
                            foreach (string key in E9D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, E9D[strING].ToString());
                            }
                        }
                        //EA异值
                        Dictionary<string, double> EAD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",A,"))
                        {
                            EAD = XLBJDUtils.GetBJDYZZA(CategoryCombo.SelectedValue.Trim(), HXH, GG, BZ, DYDJID, JLDW, Option1, txtBJDID.Text.Trim());
                            foreach (string key in EAD.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EAD[strING].ToString());
                                if (SalesAmountBox.Text.Trim().Contains(strING))//如果此物品异值设置了要显示 则异值的显示的 不是百分比 是计算后的值
                                {
                                    // The amount is the 异值 times BJSL, rounded to two places, e.g.
                                    // 0.0333 × 200 = 6.66. Keys are chosen by a plain substring
                                    // search in the XSJEYZ text held in SalesAmountBox, not by
                                    // comma-delimited entries.
                                    QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZJE_" + strING, NumberUtils.RoundX(EAD[strING] * BJSL, 2).ToString().Trim());
                                }
                            }
                        }
                        //EC1异值
                        Dictionary<string, double> EC1D = new Dictionary<string, double>();
                        // EC1, EC2 and EC3 ignore txtTJYSList. Each runs whenever its category
                        // lookup returns a non-empty string, and only the text before the first
                        // '|' is used as the key, e.g. 'K1|x' gives 'K1'.
                        string BZPFYZ = XLBJDUtils.GetClassBasicOrderKey(this.CategoryCombo.SelectedValue.Trim());
                        if (!BZPFYZ.Equals(""))
                        {
                            BZPFYZ = BZPFYZ.Split('|')[0];
                            EC1D = XLBJDUtils.GetBJDBZPFYZZ(BZPFYZ, HXH, GG, BZ, DYDJID, JLDW, Option1, this.txtBJDID.Text.Trim());
                            foreach (string key in EC1D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EC1D[strING].ToString());
                            }
                        }
                        //EC2异值
                        Dictionary<string, double> EC2D = new Dictionary<string, double>();
                        string CPWJPFYZ = XLBJDUtils.GetClassFinishedProductOrderKey(CategoryCombo.SelectedValue.Trim());
                        if (!CPWJPFYZ.Equals(""))
                        {
                            CPWJPFYZ = CPWJPFYZ.Split('|')[0];
                            // EC2 alone among these three receives BJSL, and it runs even when
                            // BJSL is 0.
                            EC2D = XLBJDUtils.GetBJDCPWJPFYZZ(CPWJPFYZ, HXH, GG, BZ, DYDJID, JLDW, Option1, txtBJDID.Text.Trim(), BJSL);
                            foreach (string key in EC2D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EC2D[strING].ToString());
                            }
                        }

                        //EC3异值
                        Dictionary<string, double> EC3D = new Dictionary<string, double>();
                        string YFYZ = XLBJDUtils.GetBJFLSYYFYZID(CategoryCombo.SelectedValue.Trim());
                        if (!YFYZ.Equals(""))
                        {
                            YFYZ = YFYZ.Split('|')[0];
                            // This factor uses region, copper price and aluminium price from
                            // hidden fields rather than the detail row, except for the model.
                            EC3D = XLBJDUtils.GetYFYZZ(YFYZ, this.RegionIdField.Value, HXH, this.CopperPrice.Value, this.AluminumPrice.Value);
                            foreach (string key in EC3D.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EC3D[strING].ToString());
                            }
                        }
                        //necc1000++修改在各种折后中加入站点折扣
                        //EB异值
                        Dictionary<string, double> EBD1 = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",B,"))
                        {
                            // Group B takes the SalesUnitComboBox selection where group 1 takes
                            // the bill type.
                            EBD1 = XLBJDUtils.GetBudgetAmountsTypeB(CategoryCombo.SelectedValue.Trim(), SalesUnitComboBox.SelectedValue.Trim(),
                                JLDW, Option1, HXH, GG, BZ, DYDJID, txtBJDID.Text.Trim());
                            foreach (string key in EBD1.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EBD1[strING].ToString());
                            }
                        }
                        //necc1000--

                        //necc1550++修改在各种折后中加入整单品先用的nv_XLFLYZ_snpjzd
                        //EBC异值
                        Dictionary<string, double> EBDC = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",C,"))
                        {
                            Dictionary<string, string> XXJGIDDic = XLBJDUtils.GetXXJGIDByXLGGID(GG, HXH);
                            // Group C passes the bill id first, before the category, unlike every
                            // other group.
                            EBDC = XLBJDUtils.GetBJDYZZC(txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(),
                                 HXH, DYDJID, CMISproConvert.StrToFloat(XXJGIDDic["ZXJM"]), JLDW, Option1, GG, BZ);
                            foreach (string key in EBDC.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EBDC[strING].ToString());
                            }
                        }
                        //necc1550--
                        //ED异值
                        Dictionary<string, double> EBDD = new Dictionary<string, double>();
                        if (txtTJYSList.Text.Trim().Contains(",D,"))
                        {
                            // Only the part of YSID before '|' is passed, trimmed; a YSID without
                            // '|' is passed whole.
                            EBDD = XLBJDUtils.GetBJDYZZD(CategoryCombo.SelectedValue.Trim(), YSID.Split('|')[0].Trim(),
                                 JLDW, Option1, HXH, GG, BZ, DYDJID, txtBJDID.Text.Trim());
                            foreach (string key in EBDD.Keys)
                            {
                                strING = key;
                                QuoteDetailGrid.EditNewRow(row.RowIndex, "TZYZ_" + strING, EBDD[strING].ToString());
                            }
                        }
                    }
                    // All EditNewRow changes made across the rows are committed in one call after
                    // the loop.
                    QuoteDetailGrid.CommitEdit();
                }

                //显示隐藏拒绝理由相关控件
                var BJFL1 = XLBJDUtils.GetBJFLXX(this.CategoryCombo.SelectedValue.Trim());
                // HidJSLMList depends on the category and on three flags, each counted as set only
                // when its value is exactly "Y". It is reused below for the layout, for skipping
                // control-setting rows and for loading attachments.
                string HidJSLMList = XLBJDUtils.GetHidJSLMList(this.CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));
                AdjustPriceBox.Text = BJFL1.InvestPriceBookQuote;
                AdjustBjdPathBox.Text = BJFL1.InvestQuoteAcquirePath;

                // Takes the two BJFL1 values just copied into the boxes, read back trimmed, plus
                // SalesDecimalPlaces and the hidden list.
                ApplyQuoteCategoryLayout(AdjustPriceBox.Text.Trim(), AdjustBjdPathBox.Text.Trim(), SalesDecimalPlaces, HidJSLMList);

                //价格不变理由
                if (!BJFL1.QualityRuleCount.Equals(""))
                {
                    // A non-empty QualityRuleCount shows ZlgzclsButton and hides Kb1Label; an
                    // empty one does the reverse, so exactly one of the two is visible.
                    this.ZlgzclsButton.Visible = true;
                    this.Kb1Label.Visible = false;
                }
                else
                {
                    this.ZlgzclsButton.Visible = false;
                    this.Kb1Label.Visible = true;
                }

                //附件信息显示 begin
                bool boolShowFJXX = false;
                bool boolWPFL = false;
                // The first control-settings row that passes every test turns attachment display
                // on and ends the loop; rows after it are not examined.
                DataSet dsGetKZXX = XLBJDUtils.GetControlSettings();
                if (dsGetKZXX.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow drKZXX in dsGetKZXX.Tables[0].Rows)
                    {
                        // Rows whose XLXSBJKZXXSZ_DYZD text occurs anywhere in HidJSLMList are
                        // skipped before they can affect boolWPFL.
                        if (HidJSLMList.Trim().Contains(drKZXX["XLXSBJKZXXSZ_DYZD"].ToString().Trim()))
                            continue;

                        string strXSBZ = drKZXX["XLXSBJKZXXSZ_XSBZ"].ToString().Trim();
                        // With no item id in txtWPID, "0010" is used for the XSBZ match.
                        string strWPID = this.txtWPID.Value.Trim().Equals("") ? "0010" : this.txtWPID.Value.Trim();
                        string strSYBJFLID = drKZXX["XLXSBJKZXXSZ_SYBJFLID"].ToString().Trim();
                        // boolWPFL becomes true as soon as any examined row names categories, even
                        // if that row then fails the checks below.
                        if (!strSYBJFLID.Equals(""))
                            boolWPFL = true;
                        string strBJFLID = CategoryCombo.SelectedValue.Trim();

                        //两个条件:使用标志+物品明细
                        if (!strXSBZ.Equals("") && !("," + strXSBZ + ",").Contains("," + strWPID + ",")) { continue; }
                        // Both filters wrap list and value in commas, so an empty list allows
                        // everything and a value must match a whole entry. For example, SYBJFLID
                        // '02,04' passes for category 04 (',02,04,' contains ',04,') but not for
                        // category 4.
                        if (!strSYBJFLID.Equals("") && !("," + strSYBJFLID + ",").Contains("," + strBJFLID + ",")) { continue; }

                        boolShowFJXX = true;
                        // This method only sets ShowFJXX to true and never resets it.
                        if (AutoShowAttachments)
                            ShowFJXX = true;//物品
                        break;
                    }
                }

                // When no examined row named categories, the attachment panels keep their earlier
                // visibility and no attachments are reloaded.
                if (boolWPFL)
                {
                    // Logs Y or N for whether attachments will be shown, before the panels are
                    // toggled.
                    Mac.MacLog.TraceFormat("cbxBJFLID_SelectedIndexChanged：{0}", boolShowFJXX ? "Y" : "N");
                    this.divFJXXLabel.Visible = boolShowFJXX;
                    this.AttachmentDiv.Visible = boolShowFJXX;
                    // The mode passed to LoadFJXX follows the state: "A" for 添加新单, "C" for 修改单据,
                    // "E" for 修改已有, and an empty mode otherwise. Only that last branch passes
                    // false as the second argument of setFJXXControlState.
                    if (ControlState == TControlState.添加新单)
                    {
                        LoadFJXX(true, "A", txtBJDID.Text, this.AttachmentDiv, HidJSLMList.Trim()); //新增时加载附件信息
                        setFJXXControlState(AttachmentDiv, true, txtBJDID.Text, false, "");//修改预览后删除按钮不可用
                    }
                    else if (ControlState == TControlState.修改单据)
                    {
                        LoadFJXX(true, "C", txtBJDID.Text, this.AttachmentDiv, HidJSLMList.Trim()); //修改时加载附件信息
                        setFJXXControlState(AttachmentDiv, true, txtBJDID.Text, false, "");
                    }
                    else if (ControlState == TControlState.修改已有)
                    {
                        LoadFJXX(true, "E", txtBJDID.Text, this.AttachmentDiv, HidJSLMList.Trim()); //修改时加载附件信息
                        setFJXXControlState(AttachmentDiv, true, txtBJDID.Text, false, "");
                    }
                    else
                    {

                        LoadFJXX(true, "", txtBJDID.Text, this.AttachmentDiv, HidJSLMList.Trim()); //查询时加载附件信息
                        setFJXXControlState(AttachmentDiv, false, txtBJDID.Text, false, "");
                    }
                }

                // When YXLRBJCP rejects the category's EnterQuoteProductId for the current
                // txtWPID, rows can no longer be inserted and the five key columns become
                // read-only. Nothing in this method turns these back on when it accepts.
                if (!YXLRBJCP(BJFL1.EnterQuoteProductId, this.txtWPID.Value.Trim()))
                {
                    this.QuoteDetailGrid.CanInsert = false;
                    this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLXHID").ReadOnly = true;
                    this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLGGID").ReadOnly = true;
                    this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLBZID").ReadOnly = true;
                    this.QuoteDetailGrid.FindColumnByFieldName("XLBZ_XLBZMS").ReadOnly = true;
                    this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_DYDJID").ReadOnly = true;
                }
            }

            // 客户专载系统 begin
            BaseQuoteCheck.Checked = true;
            // BaseQuoteCheck is set to true on every call, postback or not, and cleared only when
            // the trimmed category is exactly "04".
            if (CategoryCombo.SelectedValue.Trim() == "04")
            {
                BaseQuoteCheck.Checked = false; //将是否价格不含税设置未保存方式
            }
            // SetcbxJGBID runs after BaseQuoteCheck has been set, so it sees this call's value.
            SetcbxJGBID();
            // 客户专载系统 end
            MenuAreaUpdate();
        }
    }
}
