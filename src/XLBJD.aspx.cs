/*
 * Reconfigures the sales quote form and its detail grid from the adjustment factors of the
 * selected quote scheme. First, flags in the comma-wrapped condition list switch the bill type,
 * payment term and lock controls between a dropdown or link and a plain label or textbox, filling
 * each dropdown from the factors linked to the current category. Then each factor entry sets the
 * header, visibility, decimal places, read-only state and amount column of its TZYZ_ column. A
 * final pass hides factor columns whose designated items exclude the current item, then applies
 * the dictionary-based grid labels to every grid in CurListSetMap.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Message;
using BraraRia.N_MODEL.Question;
using BraraRia.N_MISPRO.WorkFlow;
using BraraRia.N_MODEL.WorkFlow;
using BraraRia.N_MISPRO.Utility;
using System.Collections.Generic;
using System.IO.Compression;
using BraraRia.SalesQuote;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
   public partial class XLBJDInfo : BDOBillBase
    {
        #region 根据 报价方案的调整要素 重组 指定调价的物资Grid的列
        /// <summary>
        /// 重组 指定调价的物资Grid的列
        /// </summary>
        /// <param name="sBJDYZText">报价方案的调整要素</param>
        /// <param name="sTJYSList">调整要素条件元素的ID拼接  以(,)分割</param>
        /// <param name="sYZWPIDList">要素指定物资ID列表 格式：1|56b26922-4b5f-4b2d-ae39-c0a1c71782a5;</param>
        /// <param name="sReadOnlyYZ">投资要素设置子表的"明细只读(Y/N)"拼接值</param>
        /// <param name="sZDWPIDList">要素指定物资ID列表</param>
        private void ReBuildYZColByBJFL(string sBJDYZText, string sTJYSList, string sYZWPIDList, string sReadOnlyYZ, string sZDWPIDList)
        {
            //如果 报价方案没有设置 报价方案的调整要素  则不执行当前方法
            if (sBJDYZText.Equals("")) return;

            //控制：判断如果有"单价差"因素，那么判断是否为空都得选择这个字段，如果有明细里面的单价差因素就都得选择一个值。
            if (sTJYSList.Contains(",1,"))
            {
                // Condition type 1 is present, so the bill type dropdown and its labels are shown
                // in place of the free-text payment note. Flags are matched as ",1,", so the list
                // must carry leading and trailing commas for its first and last entries to match.
                this.BillTypeComboBox.Visible = true;
                lblPJLX.Visible = true;
                this.lblPJLXMH.Visible = true;
                lblFKSM.Visible = false;
                this.lblFKSMMH.Visible = false;
                this.txtFKSM.Visible = false; 
                // The dropdown holds bill types of the factors that have a BJD detail setting and
                // are linked to the selected category. The category value has its single quotes
                // doubled so it stays inside the quoted literal.
                TComboBox.SetComboBox("DBERP", BillTypeComboBox, " select XLXSBJDYZZ1_PJLX,SFPJ_PJMC from XLXSBJDYZZ1 left join SFPJ on SFPJ_PJLX=XLXSBJDYZZ1_PJLX where 1=1 " +
                    " and exists ( select 1 from XLXSTZYZ where XLXSBJDYZZ1_JGBID = XLXSTZYZ_JGBID and XLXSTZYZ_YZID = XLXSBJDYZZ1_YZID and XLXSTZYZ_MXBH ='BJD' " +
                    " and exists ( select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID = '" + CategoryCombo.SelectedValue.Trim().Replace("'", "''") + "' and XLXSBJFLYZ_YZID = XLXSTZYZ_YZID ))" +
                    " order by XLXSBJDYZZ1_PJLX", true);
            }
            else
            {
                // Without type 1, the bill type dropdown is hidden and the payment note textbox
                // and its labels are shown instead.
                this.BillTypeComboBox.Visible = false;
                lblPJLX.Visible = false;
                this.lblPJLXMH.Visible = false;
                lblFKSM.Visible = true;
                this.lblFKSMMH.Visible = true;
                this.txtFKSM.Visible = true;
            }
            //控制：判断如果有"付款区限内容"因素，那么判断是否为空都得选择这个字段，如果有明细里面的付款区限内容因素就都得选择一个值。
            if (sTJYSList.Contains(",8,"))
            {
                // Condition type 8 swaps the plain payment term label and textbox for a link and a
                // dropdown.
                this.lblFKQXNR.Visible = false;
                this.linkFKQXNR.Visible = true;
                linkFKQXNRMH.Visible = true;
                this.PaymentTermCombo.Visible = true;
                this.txtFKQXNR.Visible = false;
                //判断是否显示付款区限批量修改按钮
                if (CheckPaymentTermListAccess()) this.lblFKQXTJB.Visible = true; else this.lblFKQXTJB.Visible = false;
                // The dropdown uses the payment term text as both ID and NAME, skipping rows that
                // hold a single space.
                TComboBox.SetComboBox("DBERP", this.PaymentTermCombo, " select XLXSBJDYZZ8_FKQXNR as ID,XLXSBJDYZZ8_FKQXNR as NAME from XLXSBJDYZZ8 where XLXSBJDYZZ8_FKQXNR<>' ' " +
                    " and exists ( select 1 from XLXSTZYZ where XLXSBJDYZZ8_JGBID = XLXSTZYZ_JGBID and XLXSTZYZ_YZID = XLXSBJDYZZ8_YZID and XLXSTZYZ_MXBH ='BJD' " +
                    " and exists ( select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID = '" + CategoryCombo.SelectedValue.Trim().Replace("'", "''") + "' and XLXSBJFLYZ_YZID = XLXSTZYZ_YZID ))" +
                    " order by ID", true);
            }
            else
            {
                // Without type 8, the plain label and textbox return and the batch-edit control is
                // hidden too, whatever the access check would give.
                this.lblFKQXNR.Visible = true;
                this.linkFKQXNR.Visible = false;
                linkFKQXNRMH.Visible = false;
                this.PaymentTermCombo.Visible = false;
                this.txtFKQXNR.Visible = true;
                this.lblFKQXTJB.Visible = false;
            }

            //控制：报价单中 锁定报价凭单 按钮的可见性
            if (sTJYSList.Contains(",B,"))
            {
                // Condition type B shows the lock link and its marker in place of the plain label.
                this.linkSYDWID.Visible = true;
                this.linkSYDWIDMH.Visible = true;
                this.lblSYDWID.Visible = false;
            }
            else
            {
                this.linkSYDWID.Visible = false;
                this.linkSYDWIDMH.Visible = false;
                this.lblSYDWID.Visible = true; 
            }


            //指定物资的投资要素ID和对应的物资ID
            string[] sZDWP = sYZWPIDList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Fallback item ID, used when txtWPID is empty; it stays empty if the workflow list
            // yields nothing.
            string sWPID = "";

            System.Web.UI.WebControls.ListItemCollection sqlWPS = new System.Web.UI.WebControls.ListItemCollection();//主表物资选择员
            // Fills sqlWPS from the workflow setting for XLXSBJ_BJD; only its first entry is used.
            BraraRia.N_MODEL.Dialog.WorkFlowUtils.SetListItemCollection_WFYWSW("XLXSBJ_BJD", sqlWPS, false);//读取人员选择员设置
            if (sqlWPS.Count > 0)
            {
                sWPID = sqlWPS[0].Value.Trim();
            }

            //拆分组合存储的投资要素格式
            string[] sBJDYZList = sBJDYZText.Split(',');
            

            //拆分子表不可编辑的标记格式
            string[] sZBBJBJList = sReadOnlyYZ.Split(',');
           
            //拆分指定物资的格式
            string[] sWPIDSPLIT = sZDWPIDList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // Entries look like "ID|Header(tag)". Each one's ID picks the TZYZ_ and TZYZJE_
            // columns it controls.
            for (int i = 0; i < sBJDYZList.Length; ++i)
            {
                
                //过滤 非异常投资要素
                if (!sBJDYZList[i].Trim().EndsWith("()"))
                {
                    /*********** 1  重设 QuoteDetailGrid 表头显示,并让被选中的 投资要素显示可见 ***********/

                    string yzMode = sBJDYZList[i].Split('|')[0].Trim();
                    // The factor's condition type decides how header tags become units.
                    string tzyzTjtype = XLBJDUtils.GetYZXXByYZID(yzMode).ConditionType;
                    if (tzyzTjtype == "1") //单价差
                    {
                        // For type 1, for example, "Price(JD)" becomes "Price(%)" and "Fee(JJ)"
                        // becomes "Fee(元)".
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).HeaderText = sBJDYZList[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").Replace("(JJ)", "(元)").Replace("(KD)", "(%)").Replace("(DD)", "(%)").Replace("(MD)", "(%)").Replace("(MX)", "").Replace("(DX)", "").Replace("(SX)", "(%)").Replace("(MP)", "(%)");
                    }
                    else//单价
                    {
                        // For other types, "(JJ)" is dropped instead of becoming a currency unit,
                        // and fewer tags are translated.
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).HeaderText = sBJDYZList[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").Replace("(JJ)", "").Replace("(KD)", "(%)").Replace("(MP)", "(%)");
                    }

                    //按需 显示指定投资因素 
                    this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).Visible = true;
                    // Marks the visible factor column as a calculated column.
                    this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).CalculateField = true;//设置添加列为计算列

                    //判断 是否是 (XX) 结尾的投资因素 如果是 (XX) 表头 增加备注
                    if (sBJDYZList[i].Trim().EndsWith("(XX)"))
                    {
                        // Runs after the type-based header, so an "(XX)" entry always gets this
                        // header, with "(XX)" rewritten to a not-in-adjustment note.
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).HeaderText = sBJDYZList[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").Replace("(JJ)", "(元)").Replace("(KD)", "(%)").Replace("(DD)", "(%)").Replace("(MD)", "(%)").Replace("(XX)", "(不参与调价)").Replace("(MX)", "").Replace("(DX)", "").Replace("(SX)", "(%)");
                    }

                    //设置 输入新价格保留的小数位数
                    if (sBJDYZList[i].Trim().EndsWith("(MX)") || sBJDYZList[i].Trim().EndsWith("(DX)"))
                    {
                        // Tags "(MX)" and "(DX)" give 4 decimal places, "(JJ)" gives 6, and any
                        // other tag gives 2.
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).NumberDecimalPlace = 4;
                    }
                    else if (sBJDYZList[i].Trim().EndsWith("(JJ)"))
                    {
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).NumberDecimalPlace = 6;
                    }
                    else
                    {
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).NumberDecimalPlace = 2;
                    }

                    /********** 2 判断每个投资因素是否只读 只读的判断稍微复杂 ***********/

                    bool isReadonly = true;

                    //判断当前投资因素是否为非编辑字段
                    if (sZBBJBJList[i].Trim().Split('|')[1].Trim().Equals("Y"))
                    {
                        //从所有指定的物资中比对是否存在选中的物资
                        for (int j = 0; j < sWPIDSPLIT.Length; ++j)
                        {
                            //找到当前投资要素对应的物资元素
                            if (sWPIDSPLIT[j].Split('|')[0].Trim().Equals(sBJDYZList[i].Split('|')[0].Trim()))
                            {
                                // Designated items are wrapped in commas so that ",B," matches
                                // whole IDs only: ",A,B," contains ",B," but ",AB," does not.
                                string wp = "," + sWPIDSPLIT[j].Split('|')[1].Trim() + ",";//获取指定物资
                                // The item on the form takes priority, and the workflow fallback
                                // applies only when the field is empty.
                                string wpid = txtWPID.Value.Trim().Equals("") ? sWPID : txtWPID.Value.Trim();

                                // A non-editable factor stays read-only when the current item is
                                // among its designated items and becomes editable when it is not.
                                // With several matching entries the last one decides, and with no
                                // match it stays read-only.
                                if (wp.Contains("," + wpid + ","))
                                {
                                    isReadonly = true;
                                }
                                else
                                {
                                    isReadonly = false;
                                }
                            }
                        }

                        // Only factors flagged "Y" have ReadOnly set here. sReadOnlyYZ must list
                        // one "ID|flag" entry per factor in the same order, or the index or split
                        // fails.
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).ReadOnly = isReadonly;
                    }
                    /******************************************/


                    /*********** 3 重设显示值调整金额  投资要素值*调整数量 ***********/
                    if (SalesAmountBox.Text.Trim().Contains(sBJDYZList[i].Split('|')[0].Trim()))
                    {
                        // The amount column is shown only when the sales amount text contains the
                        // factor ID, using a substring check.
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZJE_" + sBJDYZList[i].Split('|')[0].Trim()).Visible = true;
                    }
                   /*******************************************/

                    
                }
                else//是异常因素
                {
                    //重设表头显示
                    this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).HeaderText
                        = sBJDYZList[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").Replace("(JJ)", "(元)").Replace("(KD)", "(%)").Replace("(DD)", "(%)").Replace("(MD)", "(%)").Replace("(MX)", "").Replace("(DX)", "").Replace("(SX)", "(%)").Replace("(MP)", "(%)");
                    //隐藏对应的 表格列
                    this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sBJDYZList[i].Split('|')[0].Trim()).Visible = false;
                   
                    //重设显示值调整金额  投资要素值*调整数量
                    if (SalesAmountBox.Text.Trim().Contains(sBJDYZList[i].Split('|')[0].Trim()))
                    {
                        // An entry ending in "()" hides both its factor column and any matching
                        // amount column, after its header has been reset.
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZJE_" + sBJDYZList[i].Split('|')[0].Trim()).Visible = false;
                    }
                }
            }


            //隐藏自身方案中报价单里面没有的物资 指定投资要素列
            for (int j = 0; j < sZDWP.Length; j++)
            {
                // Each entry is "factorID|itemID,itemID". This loop runs after the main loop, so
                // it can hide columns that were made visible there.
                string sYZZD = sZDWP[j].Split('|')[0].Trim();
                string sZDWPText = "," + sZDWP[j].Split('|')[1].Trim() + ",";//获取指定物资
                string scklx = txtWPID.Value.Trim().Equals("") ? sWPID : txtWPID.Value.Trim();
                // For example, with "1|A,B" and current item C, ",A,B," lacks ",C,", so TZYZ_1 is
                // hidden.
                if (!sZDWPText.Contains("," + scklx + ","))
                {
                    this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sYZZD).Visible = false;
                }
            }

            string gridKey = "U20261363_N_XLXSBJA";

            // Label dictionary for this key; when it is empty, no grid labels are changed.
            Dictionary<string, string> TmpDic = BraraRia.N_MISPRO.TableCache.BQBMUtils.GetBQBMDic(gridKey);
            if (TmpDic.Count > 0)
            {
                foreach (KeyValuePair<int, ListSet> kvp in this.CurListSetMap)
                {
                    // Applies the same dictionary to the grid of every list set, not only
                    // QuoteDetailGrid.
                    SetGridBQBM(kvp.Value.Grid, TmpDic);
                }
            }
        }
        #endregion
    }
}
