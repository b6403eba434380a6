using System;
using System.Data;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        #region
        /// <summary>
        /// Builds one HTML fragment for a quote-info layout. The flag picks a single wrapping: -1
        /// appends four non-breaking spaces, 1 appends a line break, 3 makes bold orange text, -4
        /// opens a row with a cell, 4 adds a cell and closes the row, 6 adds a middle cell, 7 makes
        /// a whole one-cell row, and 5 wraps the text in a table. No two branches test the same
        /// value, so at most one wrapping applies per call. Calling code builds a row by chaining
        /// calls.
        /// </summary>
        private string GetHTMLString(string str, int flag, int rowItemsCount)
        {
            // A blank or whitespace-only input returns an empty string before any wrapping, so
            // empty items add no cells or rows. A null str throws here.
            if (str.Trim().Equals(""))
            {
                return "";
            }
            if (flag == -1)
            {
                str = str + "&nbsp;&nbsp;&nbsp;&nbsp;";
            }
            if (flag == 1)
            {
                str = str + "<br>";
            }
            if (flag == 3)
            {
                str = "<strong><font color=\"#ff6600\" face=\"黑体\">" + str + "</font></strong>";
            }
            // The cell width is an equal share of 100%, formatted with up to two decimals. For
            // example, 3 items give "33.33%", 4 give "25%" and 6 give "16.67%". It is computed on
            // every call, even when the flag does not build a cell.
            string sWith = ((100.00 / rowItemsCount).ToString("0.##")) + "%";
            // With exactly two items per row the width is fixed at 50%. Flags 6 and 7 are not
            // handled in this branch, so with two items they return the text unwrapped.
            if (rowItemsCount == 2)
            {
                if (flag == -4)
                {
                    str = "<tr><td style=\"width: 50%;font-size: 11.5px;\">" + str + "</td>";
                }
                if (flag == 4)
                {
                    str = "<td style=\"width: 50%;font-size: 11.5px;\">" + str + "</td></tr>";
                }
            }
            else
            {
                if (flag == -4)
                {
                    str = "<tr><td style=\"width: " + sWith + ";font-size: 11.5px;\">" + str + "</td>";
                }
                if (flag == 4)
                {
                    str = "<td style=\"width: " + sWith + ";font-size: 11.5px;\">" + str + "</td></tr>";
                }
                if (flag == 6)  //6 项目
                {
                    str = "<td style=\"width: " + sWith + ";font-size: 11.5px;\">" + str + "</td>";
                }
                if (flag == 7)  //7 属性备注
                {
                    str = "<tr><td style=\"width: " + sWith + ";font-size: 11.5px;\">" + str + "</td></tr>";

                }
            }
            // Flag 5 wraps the markup already built into a full-width table with fixed layout and
            // 10px horizontal spacing between cells.
            if (flag == 5)
            {
                str = "<table style=\"width: 100%; table-layout: fixed;border-collapse:separate;border-spacing:10px 0px;\">" + str + "</table>";//表格调宽
            }
            return str;
        }

        /// <summary>
        /// Reads the four CK ids for one quote line, keyed by quote id and line number, through a
        /// parameterised query. On success it fills the ref strings with trimmed values and returns
        /// true. If no row matches, it returns false and leaves the ref arguments unchanged, so
        /// callers must initialise them.
        /// </summary>
        private bool GetCKCPXX(string sBJDID, string sXH,
            ref string sCKXLXHID, ref string sCKXLGGID, ref string sCKXLBZID, ref string sCKDYDJID)
        {
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add("select XLXSBJDGYJD_CKXLXHID,"
                + "XLXSBJDGYJD_CKXLGGID,"
                + "XLXSBJDGYJD_CKXLBZID,"
                + "XLXSBJDGYJD_CKDYDJID "
                + "from XLXSBJDGYJD "
                + "where XLXSBJDGYJD_BJDID = :pBJDID and XLXSBJDGYJD_BJDXH=:pBJDXH ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pBJDXH").Value = sXH;
            DataSet DS = DBERP.OpenDataSet(SQL);
            // Only the first returned row is used if more than one row matches.
            if (DS.Tables[0].Rows.Count > 0)
            {
                sCKXLXHID = DS.Tables[0].Rows[0]["XLXSBJDGYJD_CKXLXHID"].ToString().Trim();
                sCKXLGGID = DS.Tables[0].Rows[0]["XLXSBJDGYJD_CKXLGGID"].ToString().Trim();
                sCKXLBZID = DS.Tables[0].Rows[0]["XLXSBJDGYJD_CKXLBZID"].ToString().Trim();
                sCKDYDJID = DS.Tables[0].Rows[0]["XLXSBJDGYJD_CKDYDJID"].ToString().Trim();
                return true;
            }
            else
            {
                return false;
            }            
        }

        #region 更改分类的样本协议变更

        /// <summary>
        /// Works out which adjustment rules of the new category are absent from the old category.
        /// Each absent rule's RuleId is added to a comma-separated list in the dictionary, keyed by
        /// the rule's Expression and ConditionTargetId. The dictionary is cleared first, so only
        /// the result of this call remains. New rules are visited in the order GetBJFLYZOrderByXSXH
        /// returns them, and that order is kept within each list.
        /// </summary>
        public static void GetDicTJYZList_NewYZ(string sNewBJFLID, string sOldBJFLID,
            ref System.Collections.Generic.Dictionary<string,string> dicTJYZList )
        {
            dicTJYZList.Clear();
            //1取最新分类的所有样本协议
            System.Collections.Generic.List<AdjustmentRuleInfo> lsNewBJFLYZ =  XLBJDUtils.GetBJFLYZOrderByXSXH(sNewBJFLID);
            //2.取旧分类的所有样本协议
            System.Collections.Generic.List<ClassificationRuleInfo> lsOldBJFLYZ = XLBJDUtils.GetBJFLYZXXByBJFLID(sOldBJFLID);
            string MDName = "";
            bool IsExist;
            int j;
            // For example, two new rules "A1" and "A2" that are absent from the old category, have
            // a blank Expression and have target "100860071" give sTJYSListYF = "A1,A2".
            foreach (AdjustmentRuleInfo xxOneNewBJFLYZ in lsNewBJFLYZ)
            { 
                //对更新的每一个协议
                //调用新分类的样本
                //是否存在原分类匹配
                IsExist = false;
                // Matching is by RuleId equality only, as a linear scan over the old list. A rule
                // that exists in both categories is skipped entirely.
                foreach (ClassificationRuleInfo xxOneOldBJFLYZ in lsOldBJFLYZ)
                {
                    if (xxOneNewBJFLYZ.RuleId.Equals(xxOneOldBJFLYZ.RuleId))
                    {
                        IsExist = true;
                        break;
                    }
                }
                if (!IsExist)
                {
                    //增加样本名称
                    for (j = 0; j <= 35; j++)
                    {
                        MDName = XLBJDUtils.int10Convert36(j);
                        // This test does not depend on j. A blank Expression is therefore decided
                        // on the first pass and the loop breaks immediately.
                        if (xxOneNewBJFLYZ.Expression.Trim().Equals(""))
                        {                            
                            // Blank-expression rules go to one of three target-specific keys, or
                            // to "sTJYSList_" for any other target.
                            if (xxOneNewBJFLYZ.ConditionTargetId.Trim().Equals("100860124"))
                            {
                                if (dicTJYZList.ContainsKey("sTJYSListPFBZ"))
                                {
                                    dicTJYZList["sTJYSListPFBZ"] = dicTJYZList["sTJYSListPFBZ"] + "," + xxOneNewBJFLYZ.RuleId.Trim();
                                }
                                else
                                {
                                    dicTJYZList.Add("sTJYSListPFBZ", xxOneNewBJFLYZ.RuleId.Trim());
                                }
                            }
                            else if (xxOneNewBJFLYZ.ConditionTargetId.Trim().Equals("100860162"))
                            {
                                if (dicTJYZList.ContainsKey("sTJYSListPFCPWJ"))
                                {
                                    dicTJYZList["sTJYSListPFCPWJ"] = dicTJYZList["sTJYSListPFCPWJ"] + "," + xxOneNewBJFLYZ.RuleId.Trim();
                                }
                                else
                                {
                                    dicTJYZList.Add("sTJYSListPFCPWJ", xxOneNewBJFLYZ.RuleId.Trim());
                                }
                            }
                            else if (xxOneNewBJFLYZ.ConditionTargetId.Trim().Equals("100860071"))
                            {
                                if (dicTJYZList.ContainsKey("sTJYSListYF"))
                                {
                                    dicTJYZList["sTJYSListYF"] = dicTJYZList["sTJYSListYF"] + "," + xxOneNewBJFLYZ.RuleId.Trim();
                                }
                                else
                                {
                                    dicTJYZList.Add("sTJYSListYF", xxOneNewBJFLYZ.RuleId.Trim());
                                }
                            }
                            else
                            {
                                if (dicTJYZList.ContainsKey("sTJYSList_"))
                                {
                                    dicTJYZList["sTJYSList_"] = dicTJYZList["sTJYSList_"] + "," + xxOneNewBJFLYZ.RuleId.Trim();
                                }
                                else
                                {
                                    dicTJYZList.Add("sTJYSList_", xxOneNewBJFLYZ.RuleId.Trim());
                                }
                            }
                            // The break stops the blank-expression rule from being considered
                            // again for the remaining j values, so it is added only once.
                            break;
                        }
                        // A non-blank Expression is grouped under "sTJYSList" plus the matching
                        // name. The break keeps the rule in a single list.
                        if (xxOneNewBJFLYZ.Expression.Trim().Equals(MDName))
                        {
                            if (dicTJYZList.ContainsKey("sTJYSList" + MDName))
                            {
                                dicTJYZList["sTJYSList" + MDName] = dicTJYZList["sTJYSList" + MDName] + "," + xxOneNewBJFLYZ.RuleId.Trim();
                            }
                            else
                            {
                                dicTJYZList.Add("sTJYSList" + MDName, xxOneNewBJFLYZ.RuleId.Trim());
                            }
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns false only when the quote configuration has CustomerSource "KH" and
        /// CustomerRestriction "Q". Every other combination returns true.
        /// </summary>
        private bool XSCBXKHID()
        {
            QuoteSettings xxBJPZ = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            if ((xxBJPZ.CustomerSource == "KH") && (xxBJPZ.CustomerRestriction == "Q"))//如果是客户限制 且 选择客户业务员
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the quote's market-price deviation and shows the result on the page. The check
        /// row appears only when option BJU022 is positive and the quote has at least one
        /// XLXSBJDCLHQ row. The label starts green and turns red if the material query or the item
        /// query finds a price over the limit; otherwise the row is hidden.
        /// </summary>
        private void SetHQJCL()
        {
            bool IsSubUpDown = false;
            // This existence probe builds its SQL by string formatting, doubling single quotes in
            // the quote id so that the id stays inside the literal.
            if (BraraRia.N_MISPRO.Utility.CMISproDataBase.ExistsRecord("DBERP",
                string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", txtBJDID.Text.Trim().Replace("'", "''"))))
            {
                IsSubUpDown = true;
            }
            // A missing or non-positive option value falls to the else branch and hides the check
            // row.
            double dcompare = CMISproConvert.StrToFloat(GetOption(100860000, "BJU022"));//价差率
            if ((dcompare > 0) && IsSubUpDown)
            {
                trHQJCJY.Visible = true;
                lblHQJCJY.ForeColor = System.Drawing.Color.Green;
                lblHQJCJY.Text = "行情价差校验正常";
                TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(DBERP);
                SQL.Clear();
                // For each quote material whose XLXSBJCL_BJHQ is '1', this finds the price-book
                // 'ZZZZZZZZ' row with the latest start date on or before the quote date that is
                // still open on that date. It then returns rows whose percentage gap in HSJG,
                // rounded to two decimals, exceeds the limit. For example, quote 105 against
                // market 100 gives 5.00, which is flagged when the limit is 3. A missing or zero
                // market price counts as 0 and is never flagged.
                SQL.Add(" select 1 from XLXSBJDCLHQ ");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJDCLHQ_BJCLID ");
                SQL.Add(" left join (");
                SQL.Add(" select BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG ");
                SQL.Add(" from XLXSCLHQ, ");
                SQL.Add(" ( select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS)as maxYXQS ");
                SQL.Add(" from XLXSCLHQ where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                SQL.Add(" and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null) ");
                SQL.Add(" group by XLXSCLHQ_BJCLID )a where XLXSCLHQ_JGBID='ZZZZZZZZ' and XLXSCLHQ_BJCLID=BJCLID and XLXSCLHQ_YXQS=maxYXQS ");
                SQL.Add(" )bjrqclhq on bjrqclhq.BJCLID=XLXSBJDCLHQ_BJCLID ");
                SQL.Add(" where XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJCL_BJCLID and XLXSBJCL_BJHQ='1' ");
                SQL.Add(" and case when isnull(bjrqclhq.HSJG,0) = 0 then 0 else Round(abs(XLXSBJDCLHQ_HSJG - bjrqclhq.HSJG)/bjrqclhq.HSJG*100,2) end > :pJCL ");
                // The quote date is passed as trimmed text and is used for both comparisons in the
                // validity window.
                SQL.ParamByName("pBJRQ").Value = QuoteDate.Text.Trim();
                SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                SQL.ParamByName("pJCL").Value = dcompare;//报价校验值
                DataSet Ds = DBERP.OpenDataSet(SQL);
                if (Ds.Tables[0].Rows.Count > 0)
                {
                    lblHQJCJY.ForeColor = System.Drawing.Color.Red;
                    lblHQJCJY.Text = "行情价差率超限";
                }
                else
                {
                    // The item-level check runs only when no material exceeded the limit, reusing
                    // the same builder after Clear. It applies the same latest-valid-price rule to
                    // XLXSBJDWLHQ against price book ' ', rounding with RoundFix instead of Round.
                    SQL.Clear();
                    SQL.Add(" select 1 from XLXSBJDWLHQ ");
                    SQL.Add("left join ");
                    SQL.Add("( ");
                    SQL.Add("   select WLID,XLXSWLHQ_WSJG as CLJG,XLXSWLHQ_HSJG as HSJG ");
                    SQL.Add("   from XLXSWLHQ, ");
                    SQL.Add("       ( ");
                    SQL.Add("           select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
                    SQL.Add("           from XLXSWLHQ ");
                    SQL.Add("           where XLXSWLHQ_JGBID=' ' ");
                    SQL.Add("           and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
                    SQL.Add("           group by XLXSWLHQ_WLID ");
                    SQL.Add("       ) a ");
                    SQL.Add("   where XLXSWLHQ_JGBID=' ' ");
                    SQL.Add("   and XLXSWLHQ_WLID=WLID ");
                    SQL.Add("   and XLXSWLHQ_YXQS=maxYXQS ");
                    SQL.Add(") bjrqwlhq on bjrqwlhq.WLID=XLXSBJDWLHQ_WLID ");
                    SQL.Add(" where XLXSBJDWLHQ_BJDID=:pBJDID ");
                    SQL.Add(" and case when isnull(bjrqwlhq.HSJG,0) = 0 then 0 else RoundFix(abs(XLXSBJDWLHQ_HSJG - bjrqwlhq.HSJG)/bjrqwlhq.HSJG*100,2) end > :pJCL ");
                    SQL.ParamByName("pBJRQ").Value = QuoteDate.Text.Trim();
                    SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                    SQL.ParamByName("pJCL").Value = dcompare;//报价校验值
                    Ds = DBERP.OpenDataSet(SQL);
                    if (Ds.Tables[0].Rows.Count > 0)
                    {
                        lblHQJCJY.ForeColor = System.Drawing.Color.Red;
                        lblHQJCJY.Text = "行情价差率超限";
                    }
                }
            }
            else
                trHQJCJY.Visible = false;

        }

        /// <summary>
        /// Returns the trimmed XLXSBJD_KHDHURL of the quote currently in txtBJDID, or an empty
        /// string when the quote row does not exist.
        /// </summary>
        private string GetKHDHURL()
        {
            string ss = "";

            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add(" select XLXSBJD_KHDHURL from XLXSBJD where XLXSBJD_BJDID = :pBJDID ");
            SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
            DataSet ds = DBERP.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                ss = ds.Tables[0].Rows[0]["XLXSBJD_KHDHURL"].ToString().Trim();
            }
            return ss;
        }
        /// <summary>
        /// Returns the quote's XLXSBJD_DOCGRPID converted with StrToFloat, or 0 when no quote row
        /// matches the given id.
        /// </summary>
        private double GetDOCGRPID(string sBJDID)
        {
            double dRet = 0;
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add(" select XLXSBJD_DOCGRPID from XLXSBJD where XLXSBJD_BJDID = :pBJDID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet ds = DBERP.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                dRet = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSBJD_DOCGRPID"].ToString().Trim());
            }
            return dRet;
        }
        /// <summary>
        /// Passes the source group and the copy count to FileService.CopyGroup and returns the
        /// GroupIdArray from its result as is.
        /// </summary>
        private double[] CopyAttach(double dSrcGrp, int CopyCount)
        {
            N_MISPRO.MISPROAS.DocGroupResult result = N_MISPRO.MISPROAS.FileService.CopyGroup(dSrcGrp, CopyCount);
            double[] dIDs = result.GroupIdArray;
            return dIDs;
        }

        /// <summary>
        /// Gathers the current form values and the selected category's settings into page
        /// parameters, then opens XLBJD_WGCPBJList.aspx as a dialog. OpenDialogClickBtn receives
        /// RefreshCostButton's client id, so that button is the dialog's click target. The category
        /// is fetched once and feeds most of the category-based values.
        /// </summary>
        private void HandleCLCBPageParams(string sWGCPTZBZ)
        {
            N_MISPRO.TPageParams PageParams = new N_MISPRO.TPageParams();
            PricingCategoryInfo xxBJFL = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            PageParams.UrlPath = "XLBJD_WGCPBJList.aspx";
            PageParams.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
            PageParams.AddString("BJDID", txtBJDID.Text.Trim());
            PageParams.AddString("BJRQ", QuoteDate.Text);
            PageParams.AddString("JGBID", InstitutionCombo.SelectedValue.Trim());
            PageParams.AddString("JGBIDS", txtJGBIDS.Text.Trim());
            PageParams.AddString("JGBBJBM", xxBJFL.PriceBookQuoteCode);
            PageParams.AddString("JCLLX", xxBJFL.QuoteBaseMaterialType);
            PageParams.AddString("LJJCLLX", xxBJFL.AccessoryMaterialType);
            PageParams.AddString("BJDHQLY", xxBJFL.QuoteAcquireSource);
            PageParams.AddString("ZDXJJCLLX", xxBJFL.MinSubMaterialType);
            PageParams.AddString("BJLY", txtBJLY.Text.Trim());
            PageParams.AddString("JSBLFS", SettlementMethod.Text.Trim());
            PageParams.AddString("JGBTJYS", PriceRuleText.Text.Trim());
            PageParams.AddString("HSBZ", BaseQuoteCheck.Checked ? "Y" : "N");
            PageParams.AddString("TBJCLID", xxBJFL.SubstituteMaterialId);
            PageParams.AddString("LBJCLID", xxBJFL.LinkedMaterialId);
            // The copper and aluminium prices are passed in their current culture's ToString
            // form.
            PageParams.AddString("TJ", CopperPrice.Value.ToString());
            PageParams.AddString("LJ", AluminumPrice.Value.ToString());
            PageParams.AddString("CPBJMRXSWS", xxBJFL.ProductQuoteDecimals);
            PageParams.AddString("JYF", xxBJFL.ProcessingFee);
            PageParams.AddString("YSJDID", BudgetNodeCombo.SelectedValue.Trim());
            PageParams.AddString("GYSID", SupplierCombo.SelectedValue.Trim());
            PageParams.AddString("YFWLID", xxBJFL.OutsourcedItemId);
            PageParams.AddString("BJHYF", xxBJFL.QuoteShippingFee);
            PageParams.AddString("WGCPTZBZ", sWGCPTZBZ);
            PageParams.AddString("XSQYID", SalesAreaCombo.SelectedValue.Trim());
            PageParams.AddString("TZCLHQ", xxBJFL.InvestMaterialFetch);
            PageParams.AddString("JGCIDS", ClassIdList.Text.Trim());
            base.OpenDialogClickBtn(PageParams, RefreshCostButton.ClientID);
        }

        /// <summary>
        /// Decides whether item sWPID may be entered, given a comma-separated list of allowed ids.
        /// An empty list allows everything, and a blank sWPID is treated as "0010".
        /// </summary>
        public static bool YXLRBJCP(string sLRBJCPWPID, string sWPID)
        {
            bool bRet = true;
            if (sWPID.Equals("")) sWPID = "0010";
            if (!sLRBJCPWPID.Equals(""))
            {
                // Commas are added around both strings so only whole list entries match. For
                // example, list "0010,0020" with item "002" tests ",0010,0020," for ",002,", which
                // fails and returns false. Without the commas it would have matched as a
                // substring.
                sLRBJCPWPID = "," + sLRBJCPWPID + ",";
                sWPID = "," + sWPID + ",";
                if (!sLRBJCPWPID.Contains(sWPID))
                    bRet = false;
            }
            return bRet;

        }

        /// <summary>
        /// A negative Fragment rounds to tens, hundreds and so on. For example, with Fragment -2,
        /// Level is 100 and 1234 becomes Math.Round(12.34)*100 = 1200. Math.Round rounds midpoints
        /// to even, so 1250 also becomes 1200. Zero or positive values are passed to
        /// NumberUtils.RoundX.
        /// </summary>
        public static double RoundX(double Num, int Fragment)
        {
            if (Fragment < 0)
            {
                double Level = Math.Pow(10, -Fragment);
                return Math.Round(Num / Level) * Level;
            }
            else
            {
                return NumberUtils.RoundX(Num, Fragment);
            }

        }
        #endregion
    }
}
