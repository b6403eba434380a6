/*
 * Validates a sales quote before it is saved. All the checks run in a fixed order inside the
 * DataLogicValid override, and the first failure shows a message and returns false. Header fields
 * come first. Customer and project names are then looked up in the ERP database as the quote
 * configuration directs. Detail grid rows are checked against material-usage applications,
 * adjustment factors and manually adjusted material prices, and extension fields are gathered into
 * entity.sFJXXParams. Two checks pause the save with a confirm prompt, and the method writes
 * ctrlState and txtRefOldJGBBJ and calls SetXssxBeforeSave before the base class validation
 * finally runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {      
        /// <summary>
        /// Returns false at the first rule the quote breaks, after showing the matching message, so
        /// later checks never run on that pass. Side effects from earlier steps stay, such as the
        /// control-state flag and the cleared and refilled entity.sFJXXParams. Returns the base
        /// result only when every check passes.
        /// </summary>
        protected override bool DataLogicValid()
        {
            // One connection and one SqlBuilder serve every query below. Each query calls Clear
            // first so that earlier SQL text and parameters do not carry over.
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            // The price table and the quote date are always required.
            if (InstitutionCombo.SelectedValue.Trim().Equals(""))
            {
                ShowMessage("价格表--不允许为空！");
                return false;
            }
            if (QuoteDate.Text.Trim().Equals(""))
            {
                ShowMessage("报价日期--不允许为空！");
                return false;
            }
            // The sales unit is required only when no customer is chosen in cbxKHID; picking a
            // customer lifts that rule.
            if (cbxKHID.SelectedValue.Trim().Equals(""))
            {
                if (SalesUnitComboBox.SelectedValue.Trim().Equals(""))
                {
                    ShowMessage("销售单位--不允许为空！");
                    return false;
                }
            }
            // Shared result holder, overwritten by each lookup; only Tables[0].Rows.Count is read
            // from it.
            DataSet ds;
            //客户、项目判断
            QuoteSettings bjdPZInfo = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            // Existence checks run only when a customer name is typed and the configuration sets
            // CustomerRestriction to "Q". An empty name skips them here, but the CustomerTitle
            // rule further down may still require a name.
            if (!CustomerCode.Text.Trim().Equals("") && bjdPZInfo.CustomerRestriction == "Q")
            {
                //客户信息来源为客户信息
                if (bjdPZInfo.CustomerSource == "KHXX")
                {
                    // Exact, trimmed name match against KHXX when the source is "KHXX". Zero rows
                    // blocks the save.
                    sql.Clear();
                    sql.Add("select KHXX_MC from KHXX where KHXX_MC = :pKHXX_MC ");
                    sql.ParamByName("pKHXX_MC").Value = CustomerCode.Text.Trim();
                    ds = db.OpenDataSet(sql);
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ShowMessage("售前客户信息不存在，不允许保存！");
                        return false;
                    }
                }
                //客户信息来源为客户
                if (bjdPZInfo.CustomerSource == "KH")
                {
                    // Same lookup against KH when the source is "KH". Any other source value skips
                    // the customer lookup entirely.
                    sql.Clear();
                    sql.Add("select KH_MC from KH where KH_MC = :pKH_MC ");
                    sql.ParamByName("pKH_MC").Value = CustomerCode.Text.Trim();
                    ds = db.OpenDataSet(sql);
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ShowMessage("客户信息不存在，不允许保存！");
                        return false;
                    }
                }
            }
            // The project is checked the same way, gated by a non-empty project name and
            // ProjectRestriction "Q". Only the source value "YXXM" triggers a lookup.
            if (!txtXM.Text.Trim().Equals("") && bjdPZInfo.ProjectRestriction == "Q")
            {
                //项目信息来源为项目信息
                if (bjdPZInfo.ProjectSource == "YXXM")
                {
                    sql.Clear();
                    sql.Add("select YXXM_MC from YXXM where YXXM_MC = :pYXXM_MC ");
                    sql.ParamByName("pYXXM_MC").Value = txtXM.Text.Trim();
                    ds = db.OpenDataSet(sql);
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ShowMessage("项目信息不存在，不允许保存！");
                        return false;
                    }
                    // When a customer is also given, the project must belong to that customer.
                    // Because KHXX_MC is tested in the WHERE clause, the left join keeps only
                    // project rows whose linked KHXX record has that exact name. A project whose
                    // CRM customer id matches no KHXX row therefore counts as a mismatch.
                    if (!CustomerCode.Text.Trim().Equals(""))
                    {
                        sql.Clear();
                        sql.Add("select  1 from YXXM  ");
                        sql.Add("   left join KHXX on KHXX_CRMKHID = YXXM_CRMKHID  ");
                        sql.Add("    where YXXM_MC = :pYXXM_MC and  KHXX_MC =:pKHXX_MC  ");
                        sql.ParamByName("pYXXM_MC").Value = txtXM.Text.Trim();
                        sql.ParamByName("pKHXX_MC").Value = CustomerCode.Text.Trim();
                        ds = db.OpenDataSet(sql);
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            ShowMessage("项目与客户信息不匹配，不允许保存！");
                            return false;
                        }                   
                    }
                }
            }
            // CustomerTitle and ProjectTitle set to "Y" make the customer and project mandatory.
            // These run after the lookups, so an empty field is caught here rather than above.
            if (bjdPZInfo.CustomerTitle == "Y")
            {
                if (CustomerCode.Text.Trim().Equals(""))
                {
                    ShowMessage("客户不允许为空");
                    return false;
                }
            }
            if (bjdPZInfo.ProjectTitle == "Y")
            {
                if (txtXM.Text.Trim().Equals(""))
                {
                    ShowMessage("项目不允许为空");
                    return false;
                }
            }

            //判断【材料用量制定申请-已制定(XLXSBJYLZD_ZDZT=E)】上的物料与报价单物料明细是否相同，不相同允许保存但需做提醒

            //判断报价单明细不允许修改而已被用量制定领用的物料[Start]
            int j = 0;
            // Only edits of an existing quote are compared with material-usage applications;
            // appends and copies skip this block.
            if (ControlState == TControlState.Edit)
            {
                // A value of "Y" turns on the per-row comparison below. Deleted rows are checked
                // whatever this setting is.
                string XLBJYLZDXLXHRef = XLBJDUtils.GetQuoteConfigByMdId(100860064).ReserveAutoDetailAdjust; //报价单明细与材料用量制定领用的限制引用[Start]
                string psg1 = string.Empty;
                for (j = 0; j < QuoteDetailGrid.NewRows.Count; j++)
                {
                    // HasYLDZSQ marks a detail row that a usage application already refers to. A
                    // row marked "D" for deletion with this flag stops the save at once.
                    string HasYLDZSQ = QuoteDetailGrid.GetValueByFieldName("HasYLDZSQ", QuoteDetailGrid.NewRows[j]).Trim();
                    if (QuoteDetailGrid.NewRows[j].Attributes["EditAction"] == "D")
                    {
                        if (HasYLDZSQ.Equals("Y"))
                        {
                            ShowMessage("不允许删除已经生成用量制定申请的记录！");
                            return false;
                        }
                    }
                    // For flagged rows, each detail line's model, spec, standard and voltage-grade
                    // ids are compared with the usage-application detail stored under the same
                    // line number (XLXSBJDMX_XH).
                    if (XLBJYLZDXLXHRef == "Y" && HasYLDZSQ.Equals("Y"))
                    {
                        double BJDXH = CMISproConvert.StrToFloat(QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid.NewRows[j]).Trim());
                        double XSSX = CMISproConvert.StrToFloat(QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XSSX", QuoteDetailGrid.NewRows[j]).Trim());
                        string XLXSBJDMX_XLXHID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLXHID", QuoteDetailGrid.NewRows[j]).Trim();
                        string XLXSBJDMX_XLGGID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLGGID", QuoteDetailGrid.NewRows[j]).Trim();
                        string XLXSBJDMX_XLBZID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLBZID", QuoteDetailGrid.NewRows[j]).Trim();
                        string XLXSBJDMX_DYDJID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_DYDJID", QuoteDetailGrid.NewRows[j]).Trim();

                        // Matches when the quote has an application header (XLXSBJYLZD_BJDID) and
                        // that application's detail for the same line number differs in any one of
                        // the four ids. Row identity is the line number, not the ids.
                        sql.Clear(); //型号、规格、标准、电压等级
                        sql.Add(@" select XLXSBJYLZD_BJDID  from XLXSBJYLZD 
                                            where  XLXSBJYLZD_BJDID=:pBJDID and exists(
                                            select 1 from  XLXSBJYLZDMX 
                                            where (XLXSBJYLZDMX_BJDXLXHID<>:pBJDXLXHID or XLXSBJYLZDMX_BJDXLGGID<>:pBJDXLGGID 
	                                            or XLXSBJYLZDMX_BJDXLBZID<>:pBJDXLBZID or XLXSBJYLZDMX_BJDDYDJID<>:pBJDDYDJID )
	                                            and XLXSBJYLZDMX_SQDH=XLXSBJYLZD_SQDH and XLXSBJYLZDMX_BJDXH=:pBJDXH
                                            )   ");
                        sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                        sql.ParamByName("pBJDXLXHID").Value = XLXSBJDMX_XLXHID;
                        sql.ParamByName("pBJDXLGGID").Value = XLXSBJDMX_XLGGID;
                        sql.ParamByName("pBJDXLBZID").Value = XLXSBJDMX_XLBZID;
                        sql.ParamByName("pBJDDYDJID").Value = XLXSBJDMX_DYDJID;
                        sql.ParamByName("pBJDXH").Value = BJDXH;
                        ds = db.OpenDataSet(sql);

                        // A mismatch does not fail the save by itself. It adds one line to psg1,
                        // for example "[3] [id1    id2    id3    id4]", where the first value is
                        // the display order XSSX.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            psg1 += string.Format("[{0}] [{1}    {2}    {3}    {4}]\r\n", XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID, XLXSBJDMX_DYDJID);
                        }
                    }
                }
                // Mismatches lead to a yes/no prompt. With no answer yet, the question is posed
                // and the save stops. "N" clears the answer and stops. "Y" clears the answer and
                // validation goes on.
                if (!string.IsNullOrEmpty(psg1))
                {
                    Confirm.Register("IsQD", "如下报价单明细型号规格标准电压等级与材料用量制定申请明细不一致，是否继续？\r\n" + psg1);
                    Confirm.ShowBtnText = TConfirm.cBtnText.EditSave;
                    if (Confirm.GetValue("IsQD").Trim().Equals(""))
                    {
                        Confirm.Ask("IsQD");
                        return false;
                    }
                    if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                    {
                        Confirm.Clear();
                        return false;
                    }
                    if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                    {
                        Confirm.Clear();
                    }
                }
            }//报价单明细不允许修改而已被用量制定领用的物料[End]

            //判断调整原因--是否均为0[Start]
            int Qty = 0;
            // GetBJDYZ returns the adjustment-reason ids and names for the selected category as
            // semicolon-separated strings. Both keys are read directly, so the dictionary must
            // contain them.
            Dictionary<string, string> disTZYZ = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
            string HCYZIDList = disTZYZ["HCYZIDList"];
            string HCYZMCList = disTZYZ["HCYZMCList"];
            string[] Arr_HCYZID = HCYZIDList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // With fewer than two reasons there is nothing that can conflict, so the check is
            // skipped.
            if (Arr_HCYZID.Length >= 2)
            {
                int ShowRow = 0;
                // Finds the first non-deleted row with two or more non-zero TZYZ_ reason columns.
                // For example, with ids "01;02", a row holding TZYZ_01=5 and TZYZ_02=1 reaches Qty
                // 2 and the loop breaks. ShowRow counts only non-deleted rows, so the message
                // gives that row's position among the rows being kept.
                foreach (GridViewRow row in QuoteDetailGrid.NewRows)
                {
                    // Qty is reset for every row, so after the loop it reflects only the last row
                    // examined. A conflict can only survive through the break.
                    Qty = 0;
                    if (!row.Attributes["EditAction"].Equals("D"))
                    {
                        ShowRow++;
                        for (int i = 0; i < Arr_HCYZID.Length; i++)
                        {
                            if (CMISproConvert.StrToFloat(QuoteDetailGrid.GetValueByFieldName("TZYZ_" + Arr_HCYZID[i].ToString().Trim(), row).Trim()) != 0)
                                Qty++;
                        }
                        if (Qty >= 2)
                        {
                            break;
                        }
                    }
                }
                if (Qty >= 2)
                {
                    ShowMessage("第" + ShowRow.ToString() + "行：" + HCYZMCList + "-不允许同时维护！");
                    return false;
                }
            }//判断调整原因--是否均为0[end]

            //加减价格表变化时询问是否按最新价格表刷新表价计算报价明细信息[Start]
            if (ControlState == TControlState.Copy)
            {
                if (CanCopyMX.Value.Equals("Y"))
                {
                    //原差异表的价格表不同
                    if (!XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                    {
                        if (InstitutionCombo.SelectedValue.Trim().Equals(txtOldJGBID.Value.Trim()))
                        {
                            if (XLBJDUtils.IsInTjbGuidelineList(InstitutionCombo.SelectedValue.Trim()))
                            {
                                Confirm.Register("IsQD", "是否按价格表最新价刷新表价、重算报价？");
                                Confirm.ShowBtnText = TConfirm.cBtnText.EditSave;
                                // The first pass asks and stops the save. Afterwards "N" or "Y" is
                                // stored in txtRefOldJGBBJ and validation continues either way,
                                // unlike the mismatch prompt above, where "N" cancels.
                                if (Confirm.GetValue("IsQD").Trim().Equals(""))
                                {
                                    Confirm.Ask("IsQD");
                                    return false;
                                }
                                if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                                {
                                    Confirm.Clear();
                                    txtRefOldJGBBJ.Value = "N";
                                }
                                else
                                    if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                                    {
                                        Confirm.Clear();
                                        txtRefOldJGBBJ.Value = "Y";
                                    }                             
                            }
                        }
                    }
                }
            }//加减价格表变化时询问是否按最新价格表刷新表价计算报价明细信息[end]

            if (ControlState == TControlState.Copy)
            {
                ctrlState.Value = "C";
            }
            else if (ControlState == TControlState.Append)
            {
                ctrlState.Value = "I";
            }
            else if (ControlState == TControlState.Edit)
            {
                ctrlState.Value = "E";
            }
            // Display order is set only when the grid is not filtered, and it is passed the quote
            // id and the current page position and size.
            if (!IsFilterState())
            {
                SetXssxBeforeSave(txtBJDID.Text.Trim(), pgBar.CurrentPageIndex, pgBar.PageSize);
            }

            //判断报价分类对应的铜价、铝价是否为空或为0 
            PricingCategoryInfo bjflinfo = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            string JGWingdings = "";
            if (!bjflinfo.SubstituteMaterialId.Equals(""))
            {
                if (CopperPrice.Value == 0)
                    JGWingdings += "铜价";
            }
            if (!bjflinfo.LinkedMaterialId.Equals(""))
            {
                if (AluminumPrice.Value == 0)
                {
                    if (!JGWingdings.Equals(""))
                        JGWingdings += "、";
                    JGWingdings += "铝价";
                }
            }
            if (!JGWingdings.Equals(""))
            {
                ShowMessage(JGWingdings + "不允许为0！");
                return false;
            }

            //扩展栏位检查校验[Start]
            if (AttachmentDiv.Visible)  //如果扩展栏位可视
            {
                string psg = "";
                DataSet dsHztj = XLBJDUtils.GetControlSettings();
                entity.sFJXXParams.Clear();
                for (int i = 0; i < dsHztj.Tables[0].Rows.Count; i++)
                {
                    string XSBZ = dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_XSBZ"].ToString().Trim();
                    // An empty txtWPID is treated as "0010" for both WP-based filters.
                    string XLBJDWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                    // Each configured field applies only if three filters pass. XSBZ and WHBZ are
                    // matched against the WP id, and SYBJFLID against the category. The lists are
                    // wrapped in commas so that only whole entries match: for example, "0010,0020"
                    // becomes ",0010,0020," and contains ",0010,", while "00100" would not match.
                    // An empty list means no restriction.
                    if (!XSBZ.Equals(""))
                    {
                        XSBZ = "," + XSBZ + ",";
                        if (!XSBZ.Contains("," + XLBJDWPID + ","))
                        {
                            continue;
                        }
                    }

                    string SYBJFLID = dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SYBJFLID"].ToString().Trim();
                    string BJFLID = CategoryCombo.SelectedValue.Trim();
                    if (!SYBJFLID.Equals(""))
                    {
                        SYBJFLID = "," + SYBJFLID + ",";
                        if (!SYBJFLID.Contains("," + BJFLID + ","))
                        {
                            continue;
                        }
                    }

                    string WHBZ = dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_WHBZ"].ToString().Trim();
                    if (!WHBZ.Equals(""))
                    {
                        WHBZ = "," + WHBZ + ",";
                        if (!WHBZ.Contains("," + XLBJDWPID + ","))
                        {
                            continue;
                        }
                    }

                    // The control id is built from a prefix ("txt", "cbx" or "dat") plus
                    // "XLXSBJKZXX_" and the configured field. A missing control leaves the value
                    // empty rather than throwing.
                    string FieldName = "XLXSBJKZXX_" + dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                    string FieldNameValue = "";

                    // Type A reads a numeric box, and "0" counts as empty, so a required numeric
                    // field cannot be left at zero.
                    if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("A")) //设计类型
                    {
                        gtNumTextBox txt = (gtNumTextBox)CurMaster.ContentFormControl.FindControl("txt" + FieldName);
                        if (txt != null)
                            FieldNameValue = txt.Value.ToString();

                        if (FieldNameValue.Equals("0"))
                        {
                            FieldNameValue = "";
                        }
                    }
                    else
                        if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("B"))
                        {
                            // Type B reads according to the input mode: A is a text box, B a combo
                            // box and C a checked drop-down. Both list forms reject values over
                            // 250 bytes as measured by getStringByte.
                            if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("A"))
                            {
                                gtTextBox txt = (gtTextBox)CurMaster.ContentFormControl.FindControl("txt" + FieldName);
                                if (txt != null)
                                    FieldNameValue = txt.Text.Trim();
                            }
                            else
                                if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("B"))
                                {
                                    gtComboBox cbx = (gtComboBox)CurMaster.ContentFormControl.FindControl("cbx" + FieldName);
                                    if (cbx != null)
                                    {
                                        FieldNameValue = cbx.SelectedValue.Trim();
                                        if (getStringByte(FieldNameValue) > 250)
                                        {
                                            ShowMessage(dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_MC"].ToString().Trim() + "的选项长度已超过250字节，请重新选择！");
                                            return false;
                                        }
                                    }
                                }
                                else
                                    if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("C"))
                                    {
                                        gtCheckedDropDownList cbx = (gtCheckedDropDownList)CurMaster.ContentFormControl.FindControl("cbx" + FieldName);
                                        if (cbx != null)
                                        {
                                            FieldNameValue = cbx.SelectedValue.Trim();
                                            if (getStringByte(FieldNameValue) > 250)
                                            {
                                                ShowMessage(dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_MC"].ToString().Trim() + "的选项长度已超过250字节，请重新选择！");
                                                return false;
                                            }
                                        }
                                    }
                        }
                        else
                            if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("D"))
                            {
                                // 纯文本类型
                                if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("A"))
                                {
                                    gtTextBox txt = (gtTextBox)CurMaster.ContentFormControl.FindControl("txt" + FieldName);
                                    if (txt != null)
                                        FieldNameValue = txt.Text.Trim();
                                }
                            }
                            else
                                if (dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("C")) //设计类型
                                {
                                    // Type C reads a date box, and an empty date becomes null
                                    // rather than an empty string. Any type not listed keeps the
                                    // value empty.
                                    gtDateTimeTextBox txt = (gtDateTimeTextBox)CurMaster.ContentFormControl.FindControl("dat" + FieldName);
                                    if (txt != null)
                                        FieldNameValue = txt.Text.Trim();

                                    if (FieldNameValue.Equals(""))
                                    {
                                        FieldNameValue = null;
                                    }
                                }

                    //非空处理[Start]
                    if (string.IsNullOrEmpty(FieldNameValue))
                    {
                        // Empty values are only an error when BT is "Y". For such fields whose
                        // name contains KZSZ, the names are collected and the save continues. Any
                        // other required field stops the save.
                        if (dsHztj.Tables[0].Rows[i]["BT"].ToString().Equals("Y"))
                        {
                            if (FieldName.Contains("KZSZ"))  //KZSZ表示可维护设置
                            {
                                if (!psg.Equals(""))
                                    psg += "、";
                                psg += dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_MC"].ToString().Trim();
                            }
                            else
                            {
                                ShowMessage(dsHztj.Tables[0].Rows[i]["XLXSBJKZXXSZ_MC"].ToString().Trim() + "不允许为空！");
                                return false;
                            }
                        }
                    }
                    //非空处理[End]

                    entity.sFJXXParams.Add(FieldName, FieldNameValue);
                }//扩展循环结束

                // Collected KZSZ names give a single notice. The method does not return here, so
                // validation carries on.
                if (!psg.Equals(""))
                    ShowMessage(psg + "存入0值！");
            }
            //扩展栏位检查校验[End]

            //判断手动变更后的料价不能小于0[Start]
            for (int j1 = 0; j1 < QuoteDetailGrid.NewRows.Count; j1++)
            {
                if (QuoteDetailGrid.NewRows[j1].Attributes["EditAction"] != "D")
                {
                    string LJBJTZ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJDHQCLCBTZ", QuoteDetailGrid.NewRows[j1]).Trim();
                    if (LJBJTZ.Equals("Y"))   //料价本价是否调整
                    {
                        double LJBJ = CMISproConvert.StrToFloat(QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJDHQCLCB", QuoteDetailGrid.NewRows[j1]).Trim());
                        if (LJBJ < 0)
                        {
                            ShowMessage("手动调整报价单行情料价不允许小于0！");
                            return false;
                        }
                    }
                }
            }//判断手动变更后的料价不能小于0[end]

            // Reached only after every check above has passed and both prompts are settled.
            return base.DataLogicValid();
        }
    }
}
