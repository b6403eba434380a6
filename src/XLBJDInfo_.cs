/*
 * Routes one menu click, identified by its value string, to one of many batch price-adjustment
 * actions on the quote whose id is in txtBJDID. Most branches do one of two things. Some open a
 * dialog page, passing the quote id, the category from CategoryCombo and the ClientIDs of hidden
 * fields and refresh buttons. Others change the database through AddQuoteItemRecord and
 * CalcAfterBJDYZZChange and then refresh the page. Actions that write data first run a Yes/No
 * confirmation through this.Confirm, so the handler must run again with the answer before anything
 * changes. Whether an action covers the whole quote or only the checked grid rows is held in
 * txtPLSZAll as Y, N or D and passed to the dialogs. Branch order matters: prefix tests such as
 * StartsWith("CZ") and the final catch-all only see values that no earlier check took.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using BraraRia.N_MISPROAS;


namespace BraraRia.SalesQuote
{
   public partial class XLBJDInfo : BDOBillBase
   {
       #region 批量调价
       /// <summary>
       /// Dispatches on the exact text of value, matching by equality, by prefix (ZJBL, CLBJ, BJD_,
       /// CZ) or by whether the value contains "BJ". The first matching branch wins. Several
       /// branches return early while a confirmation is pending, so one user action may run this
       /// handler twice: once to ask and once to act on the answer.
       /// </summary>
       protected void btnBJ_MenuItemClick(object sender, String value)
       {
           // The category info is read from the selected CategoryCombo value before any branching,
           // so it is loaded even for branches that never read entity. YXJBJ, BJPLTJ, the
           // adjustment dialogs, PFJE, JMBGS and the factor dialogs all read fields from it.
           PricingCategoryInfo entity = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
           // ZJBL values carry a factor id after a '|', e.g. "ZJBL|X" gives YZID "X". A ZJBL value
           // with no '|' makes Split('|')[1] throw IndexOutOfRangeException.
           if (value.StartsWith("ZJBL"))
           {
               // The dialog receives the ClientIDs of txtPLSZYZList and btnRefreshBJDYZ together
               // with the quote id and factor id.
               TPageParams pageParams = new TPageParams();
               pageParams.UrlPath = "../Components/N_XLBJPZ/BJDZQWHInfo.aspx";
               pageParams.AddString("BJDID", txtBJDID.Text.Trim());
               pageParams.AddString("YZID", value.Split('|')[1]);
               pageParams.AddString("txtPLSZYZListCID", txtPLSZYZList.ClientID);
               pageParams.AddString("btnRefreshCID", btnRefreshBJDYZ.ClientID);
               // The call action given to the dialog depends on whether the quote already has a
               // row in XLXSBJDZQZB. Single quotes in the id are doubled before the id is placed
               // inside the SQL literal.
               if (CMISproDataBase.ExistsRecord("DBERP", "select 1 from XLXSBJDZQZB where XLXSBJDZQZB_BJDID='" + txtBJDID.Text.Trim().Replace("'", "''") + "'"))
               {
                   pageParams.CallAction = TPageCallAction.双击OK按钮;
               }
               else
               {
                   pageParams.CallAction = TPageCallAction.双击单击各地修改;
               }
               OpenDialog(pageParams);
           }
           else if (!value.Equals("BJXF") && !value.Equals("BJSF")
               && !value.Equals("BJJCLLX") && !value.Equals("LJJCLLX")
               && !value.Equals("BJPLTJ") && !value.Equals("PFJE")
               && !value.Equals("JMBGS") && !value.Equals("BJSL") && !value.Equals("BJSD") && value.IndexOf("BJ") == -1)
           {
               //调价因子
               switch (value)
               {
                   // "0" selects Round_TZBJ. Any other id that reaches this switch goes unchanged
                   // to TZBJByModule. Only values that match none of the listed codes and contain
                   // no "BJ" get here. Every listed code except PFJE and JMBGS already contains
                   // "BJ", so those two are the codes the explicit comparisons keep out.
                   case "0":
                       Round_TZBJ();
                       break;
                   default:
                       TZBJByModule(value);
                       break;
               }
           }
           else
           {
               //批量调价
               if (value.Equals("BJBZPFYZIDCK"))//批量出库备注品牌因子取数
               {
                   // Builds a comma-separated list of the XLXSBJDMX_XH values of the checked rows,
                   // skipping any value that is empty or "0". Checked rows with XH 3, 0 and 7 give
                   // "3,7". With checkboxes off or nothing checked, the list stays empty and the
                   // dialog gets "BJDXHList=" with no value.
                   String sBJDXHList = "";
                   if (QuoteDetailGrid.CheckBox && !string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                   {
                       // CheckedRows holds grid row indexes as text, e.g. "0,2,5". Each index is
                       // converted with StrToInt and used to read that row's sequence field.
                       String[] CheckIndexs = QuoteDetailGrid.CheckedRows.Split(',');//获取选中行索引
                       foreach (var s in CheckIndexs)
                       {
                           String ItemValue = s;
                           int ItemIndex = CMISproConvert.StrToInt(ItemValue.Trim());//声明类型为Int类型
                           String Value = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", ItemIndex);//获得选中行对应字段的值
                           if (!Value.Equals("") && !Value.Equals("0"))
                           {
                               sBJDXHList += Value + ",";
                           }
                       }
                       // TrimEnd drops the trailing comma that the loop leaves after the last
                       // value.
                       sBJDXHList = sBJDXHList.TrimEnd(',');
                   }
                   OpenModuleDialogPage(100860124, "../Components/N_XLXSBJ/BJCPBZFSCDList.aspx", "BJDID=" + txtBJDID.Text.Trim(), "BJDXHList=" + sBJDXHList);
               }
               else if (value.Equals("BJBZPFYZID"))//批量备注品牌
               {
                   // The category key string has the form "list|name". Part [1] is shown in the
                   // prompt and part [0] becomes the factor list given to AddQuoteItemRecord
                   // below. A key without '|' makes Split('|')[1] throw.
                   this.Confirm.Register("IsQD", String.Format(String.Format("将更新{0}，是否继续？", XLBJDUtils.GetClassBasicOrderKey(CategoryCombo.SelectedValue.Trim()).Split('|')[1].Trim())));
                   this.Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                   // Confirmation protocol shared by every writing branch. With no answer recorded
                   // for "IsQD", the handler calls Ask and returns without changing anything. "N"
                   // clears the answer and returns. "Y" clears it and the code below runs. Any
                   // other non-empty answer also falls through to the code below, but without
                   // Clear.
                   if (this.Confirm.GetValue("IsQD").Trim().Equals(""))
                   {
                       this.Confirm.Ask("IsQD");
                       return;
                   }
                   else if (this.Confirm.GetValue("IsQD").Trim().Equals("N"))
                   {
                       this.Confirm.Clear();
                       return;
                   }
                   else if (this.Confirm.GetValue("IsQD").Trim().Equals("Y"))
                   {
                       this.Confirm.Clear();
                   }
                   TDatabase ljDB = TContextDatabases.GetDatabase("DBERP");
                   SqlBuilder ljQuery = new SqlBuilder(ljDB);
                   Dictionary<String, String> TJYSs = new Dictionary<string, string>();
                   // The dictionary key tells AddQuoteItemRecord which factor list to update. Here
                   // sTJYSListPFBZ receives part [0] of the category key.
                   TJYSs.Add("sTJYSListPFBZ", XLBJDUtils.GetClassBasicOrderKey(CategoryCombo.SelectedValue.Trim()).Split('|')[0].Trim());//更新指定因子调价因子集

                   String strOutputInfo = "";
                   // A non-empty strOutputInfo after this call counts as failure: the message is
                   // shown and the recalculation is skipped.
                   XLBJDUtils.AddQuoteItemRecord(ljDB, txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(), "M", TJYSs, false, "", 0, false, false, false, ref strOutputInfo);
                   if (!strOutputInfo.Equals(""))
                   {
                       ShowMessage(strOutputInfo);
                   }
                   else
                   {
                       // After the factor records change, CalcAfterBJDYZZChange recalculates the
                       // quote, using options BJU002 and BJU003 of function 100860000 and the
                       // current user's id and name. The page refreshes only when both calls leave
                       // strOutputInfo empty.
                       XLBJDCalcUtils.CalcAfterBJDYZZChange(ljDB, ljQuery, txtBJDID.Text.Trim(), 1, "", false, false, false, "", DateTime.MinValue,
                           GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                           CurSession.UserId, CurSession.UserName, ref strOutputInfo);
                       if (!strOutputInfo.Equals(""))
                       {
                           ShowMessage(strOutputInfo);
                       }
                       else
                       {
                           ShowMessage("更新完成！");
                           btnOnlyRefresh_Click(null, null);
                       }
                   }
               }
               else if (value.Equals("BJCPWJPFYZID"))//（批量材料网均）品牌
               {
                   // Same flow as the BJBZPFYZID branch, except that the "list|name" key comes
                   // from GetClassFinishedProductOrderKey and the list is stored under
                   // sTJYSListPFCPWJ.
                   this.Confirm.Register("IsQD", String.Format(String.Format("将更新{0}，是否继续？", XLBJDUtils.GetClassFinishedProductOrderKey(CategoryCombo.SelectedValue.Trim()).Split('|')[1].Trim())));
                   this.Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                   if (this.Confirm.GetValue("IsQD").Trim().Equals(""))
                   {
                       this.Confirm.Ask("IsQD");
                       return;
                   }
                   else if (this.Confirm.GetValue("IsQD").Trim().Equals("N"))
                   {
                       this.Confirm.Clear();
                       return;
                   }
                   else if (this.Confirm.GetValue("IsQD").Trim().Equals("Y"))
                   {
                       this.Confirm.Clear();
                   }
                   TDatabase ljDB = TContextDatabases.GetDatabase("DBERP");
                   SqlBuilder ljQuery = new SqlBuilder(ljDB);
                   Dictionary<String, String> TJYSs = new Dictionary<string, string>();
                   TJYSs.Add("sTJYSListPFCPWJ", XLBJDUtils.GetClassFinishedProductOrderKey(CategoryCombo.SelectedValue.Trim()).Split('|')[0].Trim());//更新指定因子调价因子集

                   String strOutputInfo = "";
                   XLBJDUtils.AddQuoteItemRecord(ljDB, txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(), "M", TJYSs, false, "", 0, false, false, false, ref strOutputInfo);
                   if (!strOutputInfo.Equals(""))
                   {
                       ShowMessage(strOutputInfo);
                   }
                   else
                   {
                       XLBJDCalcUtils.CalcAfterBJDYZZChange(ljDB, ljQuery, txtBJDID.Text.Trim(), 1, "", false, false, false, "", DateTime.MinValue,
                           GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                           CurSession.UserId, CurSession.UserName, ref strOutputInfo);
                       if (!strOutputInfo.Equals(""))
                       {
                           ShowMessage(strOutputInfo);
                       }
                       else
                       {
                           ShowMessage("更新完成！");
                           btnOnlyRefresh_Click(null, null);
                       }
                   }
               }
               else if (value.Equals("YXJBJ"))  //按意向价报价
               {
                   // The prompt names entity.QuoteCode, or the fixed word 报价 when that code is
                   // empty.
                   this.Confirm.Register("IsQD", String.Format("将按意向价更新{0}，是否继续？",
                       entity.QuoteCode.Equals("") ? "报价" : entity.QuoteCode));
                   this.Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                   if (this.Confirm.GetValue("IsQD").Trim().Equals(""))
                   {
                       this.Confirm.Ask("IsQD");
                       return;
                   }
                   else if (this.Confirm.GetValue("IsQD").Trim().Equals("N"))
                   {
                       this.Confirm.Clear();
                       return;
                   }
                   else if (this.Confirm.GetValue("IsQD").Trim().Equals("Y"))
                   {
                       this.Confirm.Clear();
                   }
                   TDatabase ljDB = TContextDatabases.GetDatabase("DBERP");
                   SqlBuilder ljQuery = new SqlBuilder(ljDB);
                   String sBJDID = txtBJDID.Text.Trim();
                   String sBJJCLLX = entity.QuoteBaseMaterialType;
                   String sLJJCLLX = entity.AccessoryMaterialType;
                   //获取保留小数位数
                   String sCPBJMRXSWS = entity.ProductQuoteDecimals;
                   //根据物品报价明细精度设置，对根据公式计算出来的报价进行四舍五入保留的小数位数进行设置
                   String sRoundTo = Math.Pow(10, -1 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");
                   try
                   {
                       // The single UPDATE below runs inside a transaction. On any exception the
                       // message is shown and the transaction is rolled back, so the rows either
                       // all change or none do.
                       ljDB.BeginTrans(); //启用事务
                       // strBJJE is an SQL expression, not a value: quantity times intended price
                       // plus the adjustment amount. It is pasted into several SET clauses
                       // because, in one UPDATE, column references on the right side read the
                       // row's values from before the update. Each derived column therefore
                       // recomputes the new quote amount instead of reading XLXSBJDMX_BJJE.
                       String strBJJE = "RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_YXJG+XLXSBJDMX_TZBJJE,2)";
                       ljQuery.Clear();
                       ljQuery.Add("update XLXSBJDMX set ");
                       // CPBJ is set to the intended price YXJG. TZCPBJ becomes the percent change
                       // from TZQCPBJ to YXJG, e.g. TZQCPBJ 10 and YXJG 10.5 give 5. It is 0 when
                       // TZQCPBJ is 0, which avoids dividing by zero.
                       ljQuery.Add("XLXSBJDMX_CPBJ=XLXSBJDMX_YXJG,");
                       ljQuery.Add("XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*(XLXSBJDMX_YXJG-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),");
                       ljQuery.Add("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_YXJG,2),");
                       ljQuery.Add("XLXSBJDMX_BJJE=" + strBJJE + ",");

                       // Type 1 rates the list-price gap against the quote amount. Example with
                       // BJSL 3, YXJG 10.5, TZBJJE 1 and JGBBJ 10: the quote amount is 32.5 and
                       // the list amount is 30. JCL is 100×2.5/32.5 ≈ 7.69 before RoundFix, and
                       // JCE is 2.5 snapped to the step.
                       if (sBJJCLLX.Equals("1"))
                       {
                           ljQuery.Add("XLXSBJDMX_JGBBJJCL =case when " + strBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strBJJE + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + strBJJE + "),2) end,");
                           ljQuery.Add(String.Format("XLXSBJDMX_JGBBJJCE =RoundFix((" + strBJJE + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2))/{0},0)*{0}, ",
                               sRoundTo));
                       }
                       else if (sBJJCLLX.Equals("2"))
                       {
                           //(基准表价-修改后表价)/基准表价
                           ljQuery.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + strBJJE + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                           // Type 2 reverses the difference and divides by the list amount. The
                           // same example gives 100×(30−32.5)/30 ≈ −8.33 and a JCE of −2.5. The
                           // rate is 0 when the list amount is 0.
                           ljQuery.Add(String.Format("XLXSBJDMX_JGBBJJCE =RoundFix((RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + strBJJE + ")/{0},0)*{0}, ",
                               sRoundTo));
                       }
                       else if (sBJJCLLX.Equals("3"))
                       {
                           // Type 3 stores the list amount as a percent of the quote amount, e.g.
                           // 100×30/32.5 ≈ 92.31, and sets JCE to 0.
                           ljQuery.Add("XLXSBJDMX_JGBBJJCL =case when " + strBJJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + strBJJE + "),2) end,");
                           ljQuery.Add("XLXSBJDMX_JGBBJJCE =0, ");
                       }
                       else if (sBJJCLLX.Equals("4"))
                       {
                           // Type 4 divides the quote-minus-list difference by the list amount.
                           // The example gives 100×2.5/30 ≈ 8.33 and a JCE of 2.5.
                           ljQuery.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + strBJJE + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                           ljQuery.Add(String.Format("XLXSBJDMX_JGBBJJCE =RoundFix((" + strBJJE + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2))/{0},0)*{0}, ",
                               sRoundTo));
                       }
                       else
                       {
                           // Any other type value, including empty, sets both the rate and the
                           // amount columns to 0.
                           ljQuery.Add("XLXSBJDMX_JGBBJJCL=0,");
                           ljQuery.Add("XLXSBJDMX_JGBBJJCE=0,");
                       }
                       // The material price rate follows the same pattern. Type 1 compares against
                       // CLCB and type 2 against BJDHQCLCB, both divided by the quote amount. Type
                       // 3 divides by the BJDHQCLCB amount, and type 4 gives that amount as a
                       // percent of the quote amount. Any other type stores 0.
                       if (sLJJCLLX.Equals("1"))
                       {
                           ljQuery.Add("XLXSBJDMX_CLCBJCL =case when " + strBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strBJJE + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + strBJJE + "),2) end,");
                       }
                       else if (sLJJCLLX.Equals("2"))
                       {
                           ljQuery.Add("XLXSBJDMX_CLCBJCL =case when " + strBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strBJJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + strBJJE + "),2) end,");
                       }
                       else if (sLJJCLLX.Equals("3"))
                       {
                           //(修改后料价-基准料价)/基准料价
                           ljQuery.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + strBJJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
                       }
                       else if (sLJJCLLX.Equals("4"))
                       {
                           ljQuery.Add("XLXSBJDMX_CLCBJCL =case when " + strBJJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + strBJJE + "),2) end,");
                       }
                       else
                       {
                           ljQuery.Add("XLXSBJDMX_CLCBJCL=0,");
                       }
                       //调价方式设置为：按意向价报价
                       ljQuery.Add("XLXSBJDMX_BJTJCZ = 'YXJGBJ',");
                       //基于意向价报价，置报价材料差价率锁定为否
                       ljQuery.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
                       // The last SET item has no trailing comma, so a new SET clause must go
                       // before it. The WHERE leaves untouched any row whose lock flag is 'Y' or
                       // whose intended price is 0.
                       ljQuery.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
                       ljQuery.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                       ljQuery.Add("   and XLXSBJDMX_YXJG<>0.0");
                       ljQuery.ParamByName("pBJDID").Value = sBJDID;
                       ljDB.ExecSQL(ljQuery);
                       ljDB.CommitTrans(); //提交事务
                   }
                   catch (Exception error)
                   {
                       // The error text includes the exception message, and the refresh below runs
                       // after both success and failure.
                       ShowMessage("批量调价-按意向价报价出现错误，请联系系统管理员！" + error.Message);
                       ljDB.RollbackTrans();
                   }
                   btnRefreshDRBJDMX_Click(null, null);
               }
               else if (value.StartsWith("CLBJ"))
               {
                   //清空
                   TDatabase ljDB = TContextDatabases.GetDatabase("DBERP");
                   SqlBuilder ljQuery = new SqlBuilder(ljDB);
                   ljQuery.Clear();
                   // Replace removes every "CL" in the value, not only the prefix, so "CLBJ12"
                   // gives "BJ12".
                   String strYZID = value.Replace("CL", "");
                   AdjustmentRuleInfo ljYZ = XLBJDUtils.GetYZXXByYZID(strYZID);
                   // An empty RuleId means no factor record matched the id. The handler then
                   // reports that the record no longer exists and stops.
                   if (!String.IsNullOrEmpty(ljYZ.RuleId))
                   {
                       String sMsg = ljYZ.RuleName.Trim();
                       String sJJFS = ljYZ.SettleMode.Trim();
                       // The prompt label gets a percent suffix for settle modes JD, KD, DD and MD
                       // and a currency suffix for JJ. Other modes get no suffix.
                       if (sJJFS.Equals("JD") || sJJFS.Equals("KD") || sJJFS.Equals("DD") || sJJFS.Equals("MD"))
                           sMsg += "(%)";
                       else if (sJJFS.Equals("JJ")) sMsg += "(元)";
                       this.Confirm.Register("IsQD", "即将清空当前记录所有明细的【" + sMsg + "】是否继续？");
                       this.Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                       if (this.Confirm.GetValue("IsQD").Trim().Equals(""))
                       {
                           this.Confirm.Ask("IsQD");
                           return;
                       }
                       else if (this.Confirm.GetValue("IsQD").Trim().Equals("N"))
                       {
                           this.Confirm.Clear();
                           return;
                       }
                       else if (this.Confirm.GetValue("IsQD").Trim().Equals("Y"))
                       {
                           this.Confirm.Clear();
                       }
                       ljQuery.Clear();
                       // The column name is built from the id with "BJ" removed, so "BJ12" targets
                       // XLXSBJDYZZ0_YZZ12, and that factor value is set to 0 for the quote. Only
                       // the quote id is passed as a parameter.
                       ljQuery.Add("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ" + strYZID.Replace("BJ", "") + " = 0 where XLXSBJDYZZ0_BJDID =:pBJDID ");
                       ljQuery.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                       ljDB.ExecSQL(ljQuery);
                       //重算报价
                       String strOutputInfo = "";
                       // Recalculation runs after the reset. Unlike the other writing branches,
                       // this one refreshes the page whether or not strOutputInfo reports an
                       // error.
                       XLBJDCalcUtils.CalcAfterBJDYZZChange(ljDB, ljQuery, txtBJDID.Text.Trim(), 1, "", false, false, false, "", DateTime.MinValue,
                           GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                           CurSession.UserId, CurSession.UserName, ref strOutputInfo);
                       if (strOutputInfo.Equals(""))
                       {
                           ShowMessage("更新完成！");
                       }
                       else
                           ShowMessage("更新失败！" + strOutputInfo);
                       btnOnlyRefresh_Click(null, null);
                   }
                   else
                   {
                       ShowMessage("所选调价因子记录已不存在，请关闭页面后重试！");
                       return;
                   }
               }
               else if (value.StartsWith("BJD_"))
               {

                   // txtPLSZAll records the scope for the dialog: "Y" means the whole quote, when
                   // checkboxes are off or nothing is checked, and "N" means the checked rows
                   // only.
                   if (!QuoteDetailGrid.CheckBox || string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                       txtPLSZAll.Value = "Y";
                   else txtPLSZAll.Value = "N";
                   // Removing "BJD_" gives the factor id, e.g. "BJD_X" gives "X".
                   String strYZID2 = value.Replace("BJD_", "");
                   string JGBID = "";
                   // The factor's OrgId becomes JGBID when present. Otherwise an empty JGBID goes
                   // to TBBJDYZZ_C and to the dialog.
                   AdjustmentRuleInfo YZ = XLBJDUtils.GetYZXXByYZID(strYZID2);
                   if (!String.IsNullOrEmpty(YZ.OrgId))
                       JGBID = YZ.OrgId;
                   // TBBJDYZZ_C runs with the quote id and JGBID before the dialog opens.
                   TBBJDYZZ_C(txtBJDID.Text.Trim(), JGBID);
                   // The dialog gets options BJU002 and BJU003, the category, the scope, and the
                   // ClientIDs of RefreshCostButton, txtTZZ, btnRefreshLJJCL and txtPLSZAll.
                   OpenFuncModuleDialogPageRefresh(100860072, "../Components/N_XLXSBJ/TZYZBJCList.aspx", RefreshCostButton.ClientID,
                "JGBID=" + JGBID, "BJDID=" + txtBJDID.Text.Trim(),
                 "sBJU003=" + GetOption(100860000, "BJU003"),
                  "sBJFLID=" + CategoryCombo.SelectedValue.Trim(),
                "sBJU002=" + GetOption(100860000, "BJU002"),
                "PLSZAll=" + txtPLSZAll.Value,
                "txtTZZCID=" + txtTZZ.ClientID, "btnRefreshLJJCL=" + btnRefreshLJJCL.ClientID,
                "txtPLSZAllCID=" + txtPLSZAll.ClientID);
               }
               else if (value.Equals("PFJE") || value.Equals("JGBBJTZ")
                   || value.Equals("JMBGS") || value.Equals("BJXJ") || value.Equals("BJXF")
                   || value.Equals("BJSF") || value.Equals("BJJCLLX") || value.Equals("LJJCLLX") || value.IndexOf("BJ") >= 0)
               {
                   //判断是否为运费因子，为了便于更新运费因子取值计算运费
                   bool YF = false;
                   // Every value that reaches this branch passes its test, because the outer
                   // branch already required one of these codes or a "BJ" in the value. YF is set
                   // when value is a BJD factor id in XLXSTZYZ with TJMDID 100860071, and BA
                   // likewise with 100860080. Both are queried even for codes such as BJPLTJ that
                   // never read them.
                   if (BraraRia.N_MISPRO.Utility.CMISproDataBase.ExistsRecord("DBERP",
string.Format("select 1 from XLXSTZYZ where XLXSTZYZ_TJMDID = 100860071 and XLXSTZYZ_YZID = '{0}' and XLXSTZYZ_MXBH='BJD'", value.Replace("'", "''"))))
                   {
                       YF = true;
                   }

                   //判断是否为备案因子，为了便于更新备案因子
                   bool BA = false;
                   if (BraraRia.N_MISPRO.Utility.CMISproDataBase.ExistsRecord("DBERP",
string.Format("select 1 from XLXSTZYZ where XLXSTZYZ_TJMDID = 100860080 and XLXSTZYZ_YZID = '{0}' and XLXSTZYZ_MXBH='BJD'", value.Replace("'", "''"))))
                   {
                       BA = true;
                   }

                   String strBJFLID = CategoryCombo.SelectedValue.Trim();
                   if (!QuoteDetailGrid.CheckBox || string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                       txtPLSZAll.Value = "Y";
                   else txtPLSZAll.Value = "N";
                   // These fields are cleared before the BJSD return below, so plain BJSD still
                   // resets the scope, txtPLSZYZList and both rate fields.
                   txtPLSZYZList.Value = "";
                   UpwardRateField.Value = "";
                   DownwardRateField.Value = "";
                   TDatabase ljDB = TContextDatabases.GetDatabase("DBERP");
                   SqlBuilder ljQuery = new SqlBuilder(ljDB);
                   // Plain BJSD ends here after the resets. Locking and unlocking use BJSD-SD,
                   // which writes "Y", and BJSD-JS, which writes "N".
                   if (value.Equals("BJSD"))
                   {
                       return;//报价锁定不需要执行明细因子处理信息
                   }
                   else if (value.Equals("BJSD-SD") || value.Equals("BJSD-JS"))
                   {
                       String sBJSDBZ = "";
                       if (value.Equals("BJSD-SD")) sBJSDBZ = "Y";
                       else sBJSDBZ = "N";
                       // With scope "N", sequence numbers come from NewRows filtered by
                       // RowIsChecked, not from the CheckedRows indexes that other branches read.
                       // Empty values are not skipped here.
                       if (txtPLSZAll.Value.Trim().Equals("N"))
                       {
                           //取得选中的序号
                           string sXHList = "";
                           foreach (GridViewRow row in QuoteDetailGrid.NewRows)
                           {
                               if (QuoteDetailGrid.RowIsChecked(row))
                               {
                                   String sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", row).Trim(); // 序号
                                   sXHList += sXH + ",";
                               }
                           }
                           sXHList = sXHList.TrimEnd(',');
                           ljQuery.Clear();
                           ljQuery.Add("update XLXSBJDMX set XLXSBJDMX_BJSDBZ = :pSDBZ where XLXSBJDMX_BJDID =:pBJDID ");
                           // GetWhereEqual builds the filter on the collected sequence numbers.
                           // The whole-quote case below has no such filter and updates every
                           // detail row of the quote, locked or not.
                           ljQuery.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sXHList));
                           ljQuery.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                           ljQuery.ParamByName("pSDBZ").Value = sBJSDBZ;
                           ljDB.ExecSQL(ljQuery);
                           if (sBJSDBZ.Equals("Y"))
                               ShowMessage("已将勾选明细报价锁定标记更新为锁定！");
                           else
                               ShowMessage("已将勾选明细报价锁定标记更新为未锁定！");
                       }
                       else
                       {
                           ljQuery.Clear();
                           ljQuery.Add("update XLXSBJDMX set XLXSBJDMX_BJSDBZ = :pSDBZ where XLXSBJDMX_BJDID =:pBJDID ");
                           ljQuery.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                           ljQuery.ParamByName("pSDBZ").Value = sBJSDBZ;
                           ljDB.ExecSQL(ljQuery);
                           if (sBJSDBZ.Equals("Y"))
                               ShowMessage("已将整单明细报价锁定标记更新为锁定！");
                           else
                               ShowMessage("已将整单明细报价锁定标记更新为未锁定！");
                       }
                       // The page refreshes after either update.
                       btnOnlyRefresh_Click(null, null);
                   }
                   else if (value.Equals("BJPLTJ"))
                   {
                       TPageParams pageParams;
                       pageParams = new TPageParams();//指定弹出窗口的URL
                       pageParams.UrlPath = "XLBJD_PLTJList.aspx";
                       pageParams.Title = "批量调价";
                       pageParams.AddString("BJRQ", QuoteDate.Text);
                       pageParams.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
                       pageParams.AddString("BJDID", txtBJDID.Text.Trim());
                       pageParams.AddString("XMMC", txtXM.Text.Trim());
                       pageParams.AddString("BJDJE", TotalAmount.Value.ToString());
                       pageParams.AddString("JGBBJBM", entity.PriceBookQuoteCode);
                       pageParams.AddString("BJDHQLJBM", entity.QuoteAcquirePathCode);
                       pageParams.AddString("JGBID", InstitutionCombo.SelectedValue.Trim());
                       pageParams.AddString("JGCIDS", ClassIdList.Text.Trim());
                       pageParams.AddString("BJLY", txtBJLY.Text.Trim());
                       pageParams.AddString("JSBLFS", SettlementMethod.Text.Trim());
                       pageParams.AddString("XSQYID", SalesAreaCombo.SelectedValue.Trim());
                       // Factor info is loaded only while BjdFactorBox is empty and is then kept
                       // in page text boxes. Later clicks reuse those values without another
                       // lookup, even if CategoryCombo has changed since.
                       if (BjdFactorBox.Text.Trim().Equals(""))
                       {
                           Dictionary<String, String> BJDInfo = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                           // Each of these eight keys is read with the indexer, so GetBJDYZ's
                           // dictionary must contain all of them. A missing key throws
                           // KeyNotFoundException.
                           BjdFactorBox.Text = BJDInfo["BJDYZ"];
                           txtTJYSList.Text = BJDInfo["TJYSList"];
                           txtYZWPIDList.Text = BJDInfo["YZWPIDList"];
                           txtReadOnlyYZ.Text = BJDInfo["ReadOnlyYZ"];
                           txtZDWPIDList.Text = BJDInfo["ZDWPIDList"];
                           ApprovalFactorIdBox.Text = BJDInfo["PFYZ"];
                           BomFactorBox.Text = BJDInfo["BTYZ"];
                           SalesAmountBox.Text = BJDInfo["XSJEYZ"];
                       }
                       //是否显示报价的显示字段
                       pageParams.AddString("XSBJDHQLJ", entity.HasQuoteAcquirePath() ? "Y" : "N");
                       pageParams.AddString("XSLJ", entity.HasAccessory() ? "Y" : "N");
                       pageParams.AddString("XSJJ", entity.XSJGBJJChecked() ? "Y" : "N");
                       pageParams.AddString("XSJCL", entity.HasBaseMaterial() ? "Y" : "N");
                       pageParams.AddString("XSLJJCL", entity.HasAccessoryMaterial() ? "Y" : "N");
                       pageParams.AddString("XSJSJ", entity.HasCalcFormula() ? "Y" : "N");
                       pageParams.AddString("JCLLX", entity.QuoteBaseMaterialType);
                       pageParams.AddString("LJJCLLX", entity.AccessoryMaterialType);
                       pageParams.AddString("XSTZJG", entity.ShowInvestProductQuote);
                       pageParams.AddString("XSTZZDXJ", entity.ShowInvestMinSub);
                       pageParams.AddString("XSTZJE", entity.ShowInvestQuoteAmount);
                       pageParams.AddString("YZWPIDList", txtYZWPIDList.Text.Trim());
                       pageParams.AddString("ReadOnlyYZ", txtReadOnlyYZ.Text.Trim());
                       pageParams.AddString("ZDWPIDList", txtZDWPIDList.Text.Trim());
                       pageParams.AddString("WPID", txtWPID.Value.Trim());
                       pageParams.AddString("JYF", entity.ProcessingFee);
                       pageParams.AddString("YSJDID", BudgetNodeCombo.SelectedValue.Trim());
                       pageParams.AddString("GYSID", SupplierCombo.SelectedValue.Trim());
                       pageParams.AddString("YFWLID", entity.OutsourcedItemId);
                       pageParams.AddString("BJHYF", entity.QuoteShippingFee);
                       pageParams.AddString("ZDXJJCLLX", entity.MinSubMaterialType);
                       pageParams.AddString("XSZDXJ", entity.ShowMinSub);
                       pageParams.AddString("JMBGSYZID", entity.SimplifiedReportUserId);
                       // NeedUpdBJDHQCLCB is added only as "Y", and only when the category has
                       // InvestMaterialFetch "Y" and the quote has at least one XLXSBJDCLHQ row.
                       // Otherwise the parameter is absent.
                       if (entity.InvestMaterialFetch.Equals("Y"))
                       {
                           //启用本单材料行情调增选项时，处理自动更新选项
                           if (BraraRia.N_MISPRO.Utility.CMISproDataBase.ExistsRecord("DBERP",
                               String.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", txtBJDID.Text.Trim().Replace("'", "''"))))
                               pageParams.AddString("NeedUpdBJDHQCLCB", "Y");
                       }

                       pageParams.AddString("BJDYZ", BjdFactorBox.Text);
                       pageParams.AddString("TJYSList", txtTJYSList.Text);
                       //报价类型不展示主材甲供则隐藏报价类型，采取默认值
                       if (BillTypeComboBox.Style["display"] == "none")
                           pageParams.AddString("HiddenPJLX", "Y");
                       //报价表价明细保留小数位数
                       pageParams.AddString("CPBJMRXSWS", entity.ProductQuoteDecimals);
                       // OpenDialogClickBtn receives btnRefresh1's ClientID along with the
                       // parameters.
                       OpenDialogClickBtn(pageParams, btnRefresh1.ClientID);
                   }
                   else if (value.Equals("JGBBJTZ") || value.Equals("BJXJ")
                       || value.Equals("BJSL") || value.Equals("BJXF") || value.Equals("BJSF")
                       || value.Equals("BJJCLLX") || value.Equals("LJJCLLX"))
                   {
                       // For BJXF and BJSF, a whole-quote scope "Y" becomes "D" when the grid has
                       // a selected row (SelectedIndex 0 or higher). This gives the dialog a third
                       // scope value.
                       if (value.Equals("BJXF") || value.Equals("BJSF"))
                       {
                           //批量调价且选择整单可以对选中明细生效
                           if (txtPLSZAll.Value == "Y")
                           {
                               if (!(QuoteDetailGrid.SelectedIndex < 0))
                                   txtPLSZAll.Value = "D";

                           }
                       }
                       TPageParams pageParams;
                       pageParams = new TPageParams();//指定弹出窗口的URL
                       pageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_MX_YZInfo.aspx";
                       pageParams.AddString("JGBBJBM", entity.PriceBookQuoteCode);
                       pageParams.AddString("txtBJSLCID", txtBJSL.ClientID);
                       // Each code sets a title, sets TZBZ to the code itself, and adds the
                       // ClientIDs of the field and refresh button that belong to that adjustment.
                       // All of them share JGBBJBM and txtBJSLCID set above.
                       if (value.Equals("BJSL"))
                       {
                           pageParams.Title = "批量调整报价数量";
                           pageParams.AddString("TZBZ", "BJSL");
                           pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                           pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                           pageParams.AddString("btnRefreshBJSL", btnRefreshBJSL.ClientID);
                       }
                       else if (value.Equals("JGBBJTZ"))
                       {
                           // Sequence numbers of the checked rows are collected as in
                           // BJBZPFYZIDCK, e.g. "3,7". They are sent together with the current
                           // scope value.
                           String sBJDXHList = "";
                           String[] CheckIndexs = QuoteDetailGrid.CheckedRows.Split(',');//获取选中行索引
                           foreach (var s in CheckIndexs)
                           {
                               String ItemValue = s;
                               int ItemIndex = CMISproConvert.StrToInt(ItemValue.Trim());//声明类型为Int类型
                               String Value = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", ItemIndex);//获得选中行对应字段的值
                               if (!Value.Equals("") && !Value.Equals("0"))
                               {
                                   sBJDXHList += Value + ",";
                               }
                           }
                           sBJDXHList = sBJDXHList.TrimEnd(',');
                           pageParams.Title = "批量调整表价";
                           pageParams.AddString("TZBZ", "JGBBJTZ");
                           // The decimal places configured on the grid's XLXSBJDMX_JGBBJ column
                           // are passed as JGBBJXSWS.
                           pageParams.AddString("JGBBJXSWS", QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").NumberDecimalPlace.ToString());
                           pageParams.AddString("TZJGBBJ", entity.InvestPriceBookQuote);
                           pageParams.AddString("sBJDXHList", sBJDXHList);
                           pageParams.AddString("BJDID", txtBJDID.Text.Trim());
                           pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                           pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                           pageParams.AddString("txtJGBBJTZCID", txtJGBBJTZ.ClientID);
                           pageParams.AddString("btnRefreshJGBBJTZ", btnRefreshJGBBJTZ.ClientID);
                       }
                       else if (value.Equals("BJSF"))
                       {
                           pageParams.Title = "报价上浮%";
                           pageParams.AddString("TZBZ", "BJSF");
                           pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                           pageParams.AddString("txtBJSFCID", UpwardRateField.ClientID);
                           pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                           pageParams.AddString("btnRefreshBJSF", btnRefreshBJSF.ClientID);
                       }
                       else if (value.Equals("BJXF"))
                       {
                           pageParams.Title = "报价下浮%";
                           pageParams.AddString("TZBZ", "BJXF");
                           pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                           pageParams.AddString("txtBJXFCID", DownwardRateField.ClientID);
                           pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                           pageParams.AddString("btnRefreshBJXF", btnRefreshBJXF.ClientID);
                       }
                       else if (value.Equals("BJJCLLX"))
                       {
                           pageParams.Title = "表价价差率%";
                           pageParams.AddString("TZBZ", "BJJCLLX");
                           pageParams.AddString("BJFLID", strBJFLID);
                           pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                           pageParams.AddString("txtTZZCID", txtTZZ.ClientID);
                           pageParams.AddString("btnRefreshBJJCL", btnRefreshBJJCL.ClientID);
                           pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                       }
                       else if (value.Equals("LJJCLLX"))
                       {
                           pageParams.Title = "料价价差率%";
                           pageParams.AddString("TZBZ", "LJJCLLX");
                           pageParams.AddString("BJFLID", strBJFLID);
                           pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                           pageParams.AddString("txtTZZCID", txtTZZ.ClientID);
                           pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                           pageParams.AddString("btnRefreshLJJCL", btnRefreshLJJCL.ClientID);
                       }
                       else if (value.Equals("BJXJ"))
                       {
                           pageParams.Title = "报价限价";
                           pageParams.AddString("TZBZ", "BJXJ");
                           pageParams.AddString("BJFLID", strBJFLID);
                           pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                           pageParams.AddString("txtTZZCID", txtTZZ.ClientID);
                           pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                           pageParams.AddString("btnRefreshBJXJ", btnRefreshBJXJ.ClientID);
                       }
                       // Every code in this branch opens XLBJD_MX_YZInfo.aspx, and TZBZ tells them
                       // apart.
                       OpenDialog(pageParams);
                   }
                   else if (value.StartsWith("CZ"))
                   {
                       // CZ values are '|'-separated. Part [1] is the factor list, part [2] the
                       // name shown in the prompt, and part [3] the suffix of the dictionary key.
                       // E.g. "CZBJ|L1|Name|PF" updates key "sTJYSListPF" with "L1". A CZ value
                       // reaches this branch only if it contains "BJ", because the outer tests
                       // require it.
                       this.Confirm.Register("IsQD", String.Format("即将重置当前记录所有明细的【{0}】,是否继续？", value.Split('|')[2]));
                       this.Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                       if (this.Confirm.GetValue("IsQD").Trim().Equals(""))
                       {
                           this.Confirm.Ask("IsQD");
                           return;
                       }
                       else if (this.Confirm.GetValue("IsQD").Trim().Equals("N"))
                       {
                           this.Confirm.Clear();
                           return;
                       }
                       else if (this.Confirm.GetValue("IsQD").Trim().Equals("Y"))
                       {
                           this.Confirm.Clear();
                       }

                       Dictionary<String, String> TJYSs = new Dictionary<string, string>();
                       TJYSs.Add("sTJYSList" + value.Split('|')[3].Trim(), value.Split('|')[1].Trim());//更新指定因子调价因子集
                       String strOutputInfo = "";
                       // Unlike the other AddQuoteItemRecord calls, which pass "M" as the fourth
                       // argument, this one passes option BJU003 of function 100860000.
                       XLBJDUtils.AddQuoteItemRecord(ljDB, txtBJDID.Text.Trim(), strBJFLID, GetOption(100860000, "BJU003"), TJYSs, false, "", 0, false, false,false, ref strOutputInfo);
                       if (!strOutputInfo.Equals(""))
                       {
                           ShowMessage(strOutputInfo);
                       }
                       else
                       {
                           XLBJDCalcUtils.CalcAfterBJDYZZChange(ljDB, ljQuery, txtBJDID.Text.Trim(), 1, "", false, false, false, "", DateTime.MinValue,
                               GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                               CurSession.UserId, CurSession.UserName, ref strOutputInfo);
                           if (!strOutputInfo.Equals(""))
                           {
                               ShowMessage(strOutputInfo);
                           }
                           else
                           {
                               ShowMessage("更新完成！");
                               btnOnlyRefresh_Click(null, null);
                           }
                       }
                   }
                   else if (value.Equals("PFJE"))
                   {
                       // PFJE opens BJPF_FDList.aspx with empty YZID and YZMC. The BA branch below
                       // opens the same page for one specific factor.
                       OpenFuncModuleDialogPageRefresh(100860080, "../Components/N_XLXSBJ/BJPF_FDList.aspx", RefreshCostButton.ClientID,
                                   "BJDID=" + txtBJDID.Text.Trim(), "BJFLID=" + CategoryCombo.SelectedValue.Trim(),
                                   "YZID=", "YZMC=",
                                        "XTCPBJYZ=" + entity.SystemProductQuoteCheck);
                   }
                   else if (value.Equals("JMBGS"))
                   {
                       //从数据库查询截面比因子的有效信息作为页面默认值
                       ljQuery.Clear();
                       // The left join keeps the factor's XLXSTZYZ row even when no XLXSBJDYZZ row
                       // matches. The missing columns then become empty strings through DBNull's
                       // ToString.
                       ljQuery.Add("select XLXSBJDYZZ_YZZ,XLXSBJDYZZ_MINC,XLXSBJDYZZ_MAXC,XLXSTZYZ_YZMC,XLXSTZYZ_MRTJFW,XLXSTZYZ_JJFS,XLXSTZYZ_TJYS,isnull(XLXSTZYZ_BCYTJ,'N') as XLXSTZYZ_BCYTJ from XLXSTZYZ");
                       ljQuery.Add(" left join XLXSBJDYZZ on XLXSBJDYZZ_JGBID=XLXSTZYZ_JGBID and XLXSBJDYZZ_YZID=XLXSTZYZ_YZID");
                       ljQuery.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID ");
                       // The factor id comes from entity.SimplifiedReportUserId. When no factor
                       // row is found, nothing opens and no message is shown.
                       ljQuery.ParamByName("pYZID").Value = entity.SimplifiedReportUserId;
                       DataSet dsbj = ljDB.OpenDataSet(ljQuery);
                       if (dsbj.Tables[0].Rows.Count > 0)
                       {
                           String sYZMCForQO = "截面比公式";
                           // The dialog's factor name defaults to 截面比公式 and becomes
                           // entity.SimplifiedReportCode when that code is not blank.
                           if (!String.IsNullOrEmpty(entity.SimplifiedReportCode.Trim())) sYZMCForQO = entity.SimplifiedReportCode.Trim();
                           String DefYZZ = dsbj.Tables[0].Rows[0]["XLXSBJDYZZ_YZZ"].ToString().Trim();
                           String MinYZZ = dsbj.Tables[0].Rows[0]["XLXSBJDYZZ_MINC"].ToString().Trim();
                           String MaxYZZ = dsbj.Tables[0].Rows[0]["XLXSBJDYZZ_MAXC"].ToString().Trim();
                           String TJYS = dsbj.Tables[0].Rows[0]["XLXSTZYZ_TJYS"].ToString().Trim();
                           String BCYTJ = dsbj.Tables[0].Rows[0]["XLXSTZYZ_BCYTJ"].ToString().Trim();
                           String URI = "../Components/N_XLXSBJ/XLBJD_MX_YZInfo.aspx";//在商情弹出批量调价窗口
                           OpenDialogPage(URI, "JMBGS=Y",
                               "YZID=" + entity.SimplifiedReportUserId,
                               "DefYZZ=" + DefYZZ,
                               "MinYZZ=" + MinYZZ,
                               "MaxYZZ=" + MaxYZZ,
                               "YZMC=" + sYZMCForQO,
                               "JJFS=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim(),
                               "JGBBJBM=" + entity.PriceBookQuoteCode,
                               "MRTJFW=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_MRTJFW"].ToString().Trim(),
                               "PLSZAll=" + txtPLSZAll.Value,
                               "txtPLSZAllCID=" + txtPLSZAll.ClientID,
                               "txtPLSZJMBGSCID=" + txtPLSZJMBGS.ClientID,
                               "txtPLSZYZListCID=" + txtPLSZYZList.ClientID,
                               "btnRefreshCID=" + btnRefreshBJDYZ.ClientID);
                       }
                   }
                   else
                   {
                       // A value containing '|' is reduced to its part [1], which is then used for
                       // the lookup and the dialogs. YF and BA were computed earlier from the
                       // unsplit value.
                       if (value.Contains("|"))
                       {
                           String aa = value.Trim();
                           value = aa.Split('|')[1];
                       }
                       ljQuery.Clear();
                       ljQuery.Add("select XLXSBJDYZZ_YZZ,XLXSBJDYZZ_MINC,XLXSBJDYZZ_MAXC,XLXSTZYZ_YZMC,XLXSTZYZ_TJMDID,XLXSTZYZ_MRTJFW,XLXSTZYZ_JJFS,XLXSTZYZ_TJYS,isnull(XLXSTZYZ_BCYTJ,'N') as XLXSTZYZ_BCYTJ from XLXSTZYZ");
                       ljQuery.Add(" left join XLXSBJDYZZ on XLXSBJDYZZ_JGBID=XLXSTZYZ_JGBID and XLXSBJDYZZ_YZID=XLXSTZYZ_YZID");
                       ljQuery.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID ");
                       // Only XLXSTZYZ rows with MXBH 'BJD' match, and only the first returned row
                       // is read below.
                       ljQuery.ParamByName("pYZID").Value = value;
                       DataSet dsbj = ljDB.OpenDataSet(ljQuery);
                       if (dsbj.Tables[0].Rows.Count > 0)
                       {//非运费因子
                           // With neither flag set, the generic factor dialog opens. When both
                           // flags are set, the YF branch runs and BA is not reached.
                           if (!YF && !BA)
                           {
                               String DefYZZ = dsbj.Tables[0].Rows[0]["XLXSBJDYZZ_YZZ"].ToString().Trim();
                               String MinYZZ = dsbj.Tables[0].Rows[0]["XLXSBJDYZZ_MINC"].ToString().Trim();
                               String MaxYZZ = dsbj.Tables[0].Rows[0]["XLXSBJDYZZ_MAXC"].ToString().Trim();
                               String TJYS = dsbj.Tables[0].Rows[0]["XLXSTZYZ_TJYS"].ToString().Trim();
                               String BCYTJ = dsbj.Tables[0].Rows[0]["XLXSTZYZ_BCYTJ"].ToString().Trim();
                               TPageParams pageParams = new TPageParams();
                               pageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_MX_YZInfo.aspx";//在商情弹出批量调价窗口
                               // A factor whose TJMDID is 102577028 opens XLBJD_YZ_ZBFWFInfo.aspx
                               // instead. All other parameters stay the same.
                               if (dsbj.Tables[0].Rows[0]["XLXSTZYZ_TJMDID"].ToString().Trim().Equals("102577028"))
                               {
                                   pageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_YZ_ZBFWFInfo.aspx";
                               }
                               pageParams.AddString("YZID", value);
                               pageParams.AddString("XMMC", txtXM.Text.Trim());
                               pageParams.AddString("BJDJE", TotalAmount.Value.ToString());
                               pageParams.AddString("DefYZZ", DefYZZ);
                               pageParams.AddString("MinYZZ", MinYZZ);
                               pageParams.AddString("MaxYZZ", MaxYZZ);
                               String strOutPutyrow = string.Empty;
                               // With scope "N", the sequence numbers of the checked rows go into
                               // BJDXHList. With any other scope, BJDXHList is an empty string.
                               if (txtPLSZAll.Value == "N")
                               {
                                   //取得选中的序号
                                   String[] CheckIndexs = QuoteDetailGrid.CheckedRows.Split(',');//获取选中行索引
                                   foreach (var s in CheckIndexs)
                                   {
                                       String ItemValue = s;
                                       int ItemIndex = CMISproConvert.StrToInt(ItemValue.Trim());//声明类型为Int类型
                                       String Value = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", ItemIndex);//获得选中行对应字段的值
                                       if (!Value.Equals("") && !Value.Equals("0"))
                                       {
                                           strOutPutyrow += Value + ",";
                                       }
                                   }
                                   strOutPutyrow = strOutPutyrow.TrimEnd(',');
                               }
                               pageParams.AddString("BJDXHList", strOutPutyrow);
                               pageParams.AddString("BJDID", txtBJDID.Text.Trim());
                               pageParams.AddString("YZMC", dsbj.Tables[0].Rows[0]["XLXSTZYZ_YZMC"].ToString().Trim());
                               // TJMDID, JJFS and MRTJFW are passed on as they appear in the
                               // factor row.
                               pageParams.AddString("TJMDID", dsbj.Tables[0].Rows[0]["XLXSTZYZ_TJMDID"].ToString().Trim());
                               pageParams.AddString("JJFS", dsbj.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim());
                               pageParams.AddString("JGBBJBM", entity.PriceBookQuoteCode);
                               pageParams.AddString("MRTJFW", dsbj.Tables[0].Rows[0]["XLXSTZYZ_MRTJFW"].ToString().Trim());
                               pageParams.AddString("PLSZAll", txtPLSZAll.Value);
                               pageParams.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                               pageParams.AddString("txtPLSZYZListCID", txtPLSZYZList.ClientID);
                               pageParams.AddString("btnRefreshCID", btnRefreshBJDYZ.ClientID);
                               base.OpenDialog(pageParams);
                           }
                           else if (YF)
                           {
                               // Freight factors need a region id. Without one, the handler shows
                               // a message before any lookup.
                               if (RegionIdField.Value.Trim().Equals(""))
                               {
                                   ShowMessage("请先指定项目所在地！");
                               }
                               else if (!dsbj.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim().Equals("JD")
                                   && !dsbj.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim().Equals("KD"))
                               {
                                   // Only settle modes JD and KD are accepted for freight factors.
                                   // Any other mode is refused with a message.
                                   ShowMessage("运费因子的调价方式必须是：乘以(1+加点(%))、除以(1-扣点(%))！");
                               }
                               else
                               {
                                   ljQuery.Clear();
                                   ljQuery.Add("select XLXSBJDQYFZB_YFJSFS,XLXSBJDQYFZB_TCPBL,XLXSBJDQYFZB_LCPBL ");
                                   ljQuery.Add(" from XLXSBJDQYFZB ");
                                   ljQuery.Add("where XLXSBJDQYFZB_XZQHID=:pXZQHID ");
                                   ljQuery.ParamByName("pXZQHID").Value = RegionIdField.Value.Trim();
                                   DataSet temp31 = ljDB.OpenDataSet(ljQuery);
                                   // The first freight rule row for the region decides the dialog.
                                   // If the region has no rule row, a message names the place by
                                   // joining the selected texts of the province, city and county
                                   // combo boxes.
                                   if (temp31.Tables[0].Rows.Count > 0)
                                   {
                                       String YFJSFS = temp31.Tables[0].Rows[0]["XLXSBJDQYFZB_YFJSFS"].ToString().Trim();
                                       // Mode "1" opens the simple page, "2" the amount-ratio page
                                       // and exactly "3" the distance page. Other values that
                                       // contain a 3 or a 4, such as "4" or "34", open the module
                                       // list. Any remaining value resets the freight factor list
                                       // after confirmation.
                                       if (YFJSFS.Equals("1"))
                                       {
                                           //简易运费因子填写
                                           String URI = "BJYF_YJYZTJInfo.aspx";
                                           OpenDialogPage(URI, "BJDID=" + txtBJDID.Text.Trim(),
                                               "YZID=" + value,
                                               "YZMC=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_YZMC"].ToString().Trim(),
                                               "MRTJFW=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_MRTJFW"].ToString().Trim(),
                                               "JGBBJBM=" + entity.PriceBookQuoteCode,
                                               "txtPLSZYZListCID=" + txtPLSZYZList.ClientID,
                                               "btnRefreshCID=" + btnRefreshYFYZ1.ClientID);
                                       }
                                       else if (YFJSFS.Equals("2"))
                                       {
                                           //金额比率计算运费
                                           String URI = "BJYF_JEBLTJInfo.aspx";
                                           OpenDialogPage(URI, "BJDID=" + txtBJDID.Text.Trim(),
                                               "YZID=" + value,
                                               "YZMC=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_YZMC"].ToString().Trim(),
                                               "MRTJFW=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_MRTJFW"].ToString().Trim(),
                                               "JGBBJBM=" + entity.PriceBookQuoteCode,
                                               "txtPLSZYZListCID=" + txtPLSZYZList.ClientID,
                                               "XZQHID=" + RegionIdField.Value.Trim(),
                                               "btnRefreshCID=" + btnRefreshYFYZ2.ClientID);
                                       }
                                       else if (YFJSFS.Equals("3"))
                                       {
                                           //运距计算运费
                                           TPageParams pageParams = new TPageParams();
                                           pageParams.UrlPath = "../Components/N_XLXSBJ/BJYF_YZYJTJInfo.aspx";
                                           pageParams.AddString("BJDID", txtBJDID.Text.Trim());
                                           pageParams.AddString("YZID", value);
                                           pageParams.AddString("YZMC", dsbj.Tables[0].Rows[0]["XLXSTZYZ_YZMC"].ToString().Trim());
                                           pageParams.AddString("txtPLSZYZListCID", txtPLSZYZList.ClientID);
                                           pageParams.AddString("XZQHID", RegionIdField.Value.Trim());
                                           pageParams.AddString("YFJSFS", YFJSFS);
                                           // Option BJU026 of function 100860071, converted to a
                                           // number, chooses the refresh button: 1 gives
                                           // btnRefreshYFYZ1 and any other number gives
                                           // btnRefreshYFYZ3.
                                           Double BJRQ = CMISproConvert.StrToFloat(GetOption(100860071, "BJU026"));
                                           if (BJRQ != 1)
                                               pageParams.AddString("btnRefreshCID", btnRefreshYFYZ3.ClientID);
                                           else
                                               pageParams.AddString("btnRefreshCID", btnRefreshYFYZ1.ClientID);
                                           OpenDialog(pageParams);
                                       }
                                       else if (YFJSFS.Contains("3") || YFJSFS.Contains("4"))
                                       {
                                           //调用计算运费的窗体
                                           OpenFuncModuleDialogPage(100860084, "BJYF_YZYJList.aspx",
                                               "BJDID=" + txtBJDID.Text.Trim(),
                                               "YZID=" + value,
                                               "YZMC=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_YZMC"].ToString().Trim(),
                                               "txtPLSZYZListCID=" + txtPLSZYZList.ClientID,
                                               "XZQHID=" + RegionIdField.Value.Trim(),
                                               "YFJSFS=" + YFJSFS,
                                               "btnRefreshCID=" + btnRefreshYFYZ1.ClientID);
                                       }
                                       else
                                       {
                                           //物品运费信息调整价格因子的值，初始化报价调价因子
                                           this.Confirm.Register("IsQD", String.Format(String.Format("将更新{0}，是否继续？", XLBJDUtils.GetBJFLSYYFYZID(CategoryCombo.SelectedValue.Trim()).Split('|')[1].Trim())));
                                           // The prompt names part [1] of GetBJFLSYYFYZID's
                                           // "list|name" string, and part [0] is stored under
                                           // sTJYSListYF. The confirmation then follows the
                                           // protocol described above.
                                           this.Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                                           if (this.Confirm.GetValue("IsQD").Trim().Equals(""))
                                           {
                                               this.Confirm.Ask("IsQD");
                                               return;
                                           }
                                           else if (this.Confirm.GetValue("IsQD").Trim().Equals("N"))
                                           {
                                               this.Confirm.Clear();
                                               return;
                                           }
                                           else if (this.Confirm.GetValue("IsQD").Trim().Equals("Y"))
                                           {
                                               this.Confirm.Clear();
                                           }
                                           TDatabase ljDB2 = TContextDatabases.GetDatabase("DBERP");
                                           SqlBuilder ljQuery2 = new SqlBuilder(ljDB2);
                                           Dictionary<String, String> TJYSs = new Dictionary<string, string>();
                                           TJYSs.Add("sTJYSListYF", XLBJDUtils.GetBJFLSYYFYZID(CategoryCombo.SelectedValue.Trim()).Split('|')[0].Trim());//更新指定因子调价因子集

                                           String strOutputInfo = "";
                                           // As in the other branches, a non-empty strOutputInfo
                                           // stops the flow before the recalculation.
                                           XLBJDUtils.AddQuoteItemRecord(ljDB2, txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(), "M", TJYSs, false, "", 0, false, false, false, ref strOutputInfo);
                                           if (!strOutputInfo.Equals(""))
                                           {
                                               ShowMessage(strOutputInfo);
                                           }
                                           else
                                           {
                                               // This call reads options with GetOption given only
                                               // the key, whereas the other branches also pass
                                               // function 100860000.
                                               XLBJDCalcUtils.CalcAfterBJDYZZChange(ljDB2, ljQuery2, txtBJDID.Text.Trim(), 1, "", false, false, false, "", DateTime.MinValue,
                                                   GetOption("BJU002"), GetOption("BJU003"),
                                                   CurSession.UserId, CurSession.UserName, ref strOutputInfo);
                                               if (!strOutputInfo.Equals(""))
                                               {
                                                   ShowMessage(strOutputInfo);
                                               }
                                               else
                                               {
                                                   ShowMessage("更新完成！");
                                                   btnOnlyRefresh_Click(null, null);
                                               }
                                           }
                                       }
                                   }
                                   else
                                       ShowMessage(String.Format("项目所在地【{0}】尚未设置计算运费的规则！",
                                           cbxKHSZDPRO.SelectedItem.Text.Trim() + cbxKHSZDCITY.SelectedItem.Text.Trim() + cbxKHSZDCOUNTY.SelectedItem.Text.Trim()));
                               }
                           }
                           else if (BA)
                           {
                               //调用备案因子设置界面
                               OpenFuncModuleDialogPageRefresh(100860080, "../Components/N_XLXSBJ/BJPF_FDList.aspx", RefreshCostButton.ClientID,
                             "BJDID=" + txtBJDID.Text.Trim(),
                             "YZID=" + value,
                             "YZMC=" + dsbj.Tables[0].Rows[0]["XLXSTZYZ_YZMC"].ToString().Trim(),
                             "BJFLID=" + CategoryCombo.SelectedValue.Trim(),
                             "XTCPBJYZ=" + entity.SystemProductQuoteCheck);
                           }
                       }
                       else
                       {
                           // Reached when no XLXSTZYZ row with MXBH 'BJD' matches the factor id,
                           // e.g. when the factor has been removed since the page loaded.
                           ShowMessage("所选调价因子记录已不存在，请关闭页面后重试！");
                       }
                   }
               }
           }
       }
       #endregion
   }
}
