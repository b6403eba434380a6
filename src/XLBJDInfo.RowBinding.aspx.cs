/*
 * Handles the quote page's save follow-ups, extension-parameter storage, delete guards,
 * detail-grid highlighting and attachment setup. HandleMinPriceAfterCopy and SaveFJXXParams both
 * use the shared dberp connection and SQL builder, and each clears SQL before building its own
 * statement. Grid_RowDataBound loads the category's colours and limits into page fields on the
 * first data row that needs them, and later rows reuse them. It then colours cells from the row's
 * own values and the ValidationRules ranges. Master_BeforeDeleteAction and BeforeAttach do their
 * own checks or setup before handing control to the base page.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW.Factory;
using BraraRia.N_WORKFLOW.Lib;
using BraraRia.N_WORKFLOW;

namespace BraraRia.SalesQuote
{
  public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
  {
      private void HandleMinPriceAfterCopy()
      {
          // The updates run unless ctrlState is "C" and CanCopyMX is anything other than "N". For
          // example, "C" with "Y" skips them all, while "C" with "N", or any other state, runs
          // them.
          if (!(ctrlState.Value.Equals("C"))
              || (ctrlState.Value.Equals("C") && CanCopyMX.Value.Equals("N")))
          {
              UpdateXLXSBJD(dberp, SQL, bidCategory, true);

              //插入材料成本和价格验证信息
              InsertCLCBandJJYZ(dberp, SQL, State, txtBJDID.Text.Trim(),
                  InstitutionCombo.SelectedValue.Trim(),
                  QuoteDate.Text.Trim(), CurSession.UserId, CurSession.UserName, GetOption(100860000, "BJU003"), BaseQuoteCheck.Checked);

              // Exactly one follow-up runs. Without a min-sub, prices are refreshed with the
              // BJU002 option, an empty string and 0. Otherwise only the discount summary for this
              // quote ID is rebuilt.
              if (!bidCategory.HasMinSub())
              {
                  XLBJDUtils.UpdateAutoQuotePrices(dberp, SQL, txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(),
                    GetOption(100860000, "BJU002"), "", 0);
              }
              else//直接订单需要计算最低成交价
              {
                  XLBJDUtils.UpdateCategoryDiscountSummary(dberp, SQL, txtBJDID.Text.Trim());
              }
          }
      }

      /// <summary>
      /// 单据附加信息参数保存
      /// </summary>
      private void SaveFJXXParams()
      {
          // Nothing is stored while the attachment panel is hidden, even if sFJXXParams holds
          // values.
          if (AttachmentDiv.Visible)
          {
              SQL.Clear();
              SQL.Add("select 1 from XLXSBJKZXX where XLXSBJKZXX_BJDID = :pBJDID ");
              SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
              // An existing row for this quote ID decides whether the code updates the row or
              // inserts a new one, so each quote keeps one XLXSBJKZXX row.
              DataSet ds = dberp.OpenDataSet(SQL);

              string tmpFieldName = "";
              if (ds.Tables[0].Rows.Count > 0)//存在数据则执行更新
              {
                  SQL.Clear();
                  SQL.Add(" update XLXSBJKZXX set XLXSBJKZXX_WHRID = :pWHRID, XLXSBJKZXX_WHR = :pWHR, XLXSBJKZXX_WHSJ = :pWHSJ ");

                  // Each dictionary key serves as both the column name and the parameter name, so
                  // ", KEY = :KEY" is appended per entry. With an empty dictionary, only the three
                  // maintenance columns are updated.
                  foreach (String tmpParam in entity.sFJXXParams.Keys)
                  {
                      tmpFieldName = tmpParam;
                      SQL.Add(" ," + tmpFieldName + " = :" + tmpFieldName);
                      SQL.ParamByName(tmpFieldName).Value = entity.sFJXXParams[tmpFieldName];
                  }

                  SQL.Add(" where XLXSBJKZXX_BJDID = :pBJDID ");
                  SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                  SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                  SQL.ParamByName("pWHR").Value = CurSession.UserName;
                  SQL.ParamByName("pWHSJ").Value = CMISproConvert.ConvertTime(DateTime.Now);
                  dberp.ExecSQL(SQL);
              }
              else//不存在则插入
              {
                  SQL.Clear();
                  SQL.Add("insert into XLXSBJKZXX");
                  SQL.Add("(XLXSBJKZXX_BJDID,");
                  // The column list ends each key with a comma, and the three maintenance columns
                  // then close the list.
                  foreach (String tmpParam in entity.sFJXXParams.Keys)
                  {
                      tmpFieldName = tmpParam;
                      SQL.Add(tmpFieldName + ",");
                  }
                  SQL.Add(" XLXSBJKZXX_WHRID, XLXSBJKZXX_WHR, XLXSBJKZXX_WHSJ)");
                  SQL.Add("values");
                  SQL.Add("(:XLXSBJKZXX_BJDID,");
                  // The values list walks the same Keys collection again, so placeholders line up
                  // with the columns only because the dictionary does not change between the two
                  // loops.
                  foreach (String tmpParam in entity.sFJXXParams.Keys)
                  {
                      tmpFieldName = tmpParam;
                      SQL.Add(":" + tmpFieldName + ",");
                      SQL.ParamByName(tmpFieldName).Value = entity.sFJXXParams[tmpFieldName];
                  }
                  SQL.Add(" :XLXSBJKZXX_WHRID, :XLXSBJKZXX_WHR, :XLXSBJKZXX_WHSJ)");

                  // Parameters are given values after the statement text is complete, and each
                  // name matches a placeholder added above.
                  SQL.ParamByName("XLXSBJKZXX_BJDID").Value = txtBJDID.Text.Trim();
                  SQL.ParamByName("XLXSBJKZXX_WHRID").Value = CurSession.UserId;
                  SQL.ParamByName("XLXSBJKZXX_WHR").Value = CurSession.UserName;
                  SQL.ParamByName("XLXSBJKZXX_WHSJ").Value = CMISproConvert.ConvertTime(DateTime.Now);
                  dberp.ExecSQL(SQL);
              }
          }
      }

      #region 公共

      /// <summary>
      /// 删除前判断是否已制定申请材料用量或报价单已反馈
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      /// <returns></returns>
      protected override bool Master_BeforeDeleteAction(object sender, EventArgs e)
      {
          // Single quotes are doubled because the ID is placed inside a quoted SQL literal. For
          // example, A'1 becomes A''1.
          string sBJDID = txtBJDID.Text.Trim().Replace("'", "''");
          string sSQL = string.Format("select top 1 XLXSBJYLZD_BJDID from XLXSBJYLZD where XLXSBJYLZD_BJDID='{0}'", sBJDID);
          // An existing usage record in XLXSBJYLZD blocks deletion before the BJD check runs.
          if (CMISproDataBase.ExistsRecord("DBERP", sSQL))
          {
              ShowMessage("已申请材料用量制定，不允许删除！");
              return false;
          }
          // A matching BJD row also blocks deletion, and its message is shown instead.
          sSQL = string.Format("select 1 from BJD where BJD_BJDID='{0}'", sBJDID);
          if (CMISproDataBase.ExistsRecord("DBERP", sSQL))
          {
              ShowMessage("报价单已反馈，不允许删除！");
              return false;
          }
          // The base class gets the last veto, after both local checks have passed.
          if (!base.Master_BeforeDeleteAction(sender, e))
              return false;
          // This runs only after both checks and the base delete check pass.
          XLBJDUtils.UpdateTJBZ(txtBJDID.Text.Trim(), "Delete");
          return true;
      }

      protected override void Grid_RowDataBound(object sender, GridViewRowEventArgs e)
      {
          if (e.Row.RowType == DataControlRowType.DataRow)
          {
              //初始化颜色无数据需先进行条件判断
              if (TempXjdColor.Trim().Equals("") || BjdyBjtxsText.Trim().Equals("") || BjqsTxsText.Trim().Equals(""))
              {
                  // The category lookup runs only while one of the three cached colour strings is
                  // empty. If a category leaves one of them empty, the lookup repeats on every
                  // data row.
                  PricingCategoryInfo categoryInfo = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
                  TempXjdColor = categoryInfo.SubQuoteMatchCount;
                  BjdyBjtxsText = categoryInfo.QuoteMatchPriceCount;
                  BjqsTxsText = categoryInfo.QuoteStartCount;
                  TempZdxjjclColor = categoryInfo.MinSubMaterialCount;
                  MinUnitCostLimit = CMISproConvert.StrToFloat(categoryInfo.MinSubMaterialInfo, 0);
                  QuoteDecimalPlaces = CMISproConvert.StrToInt(categoryInfo.ProductQuoteDecimals, SalesDecimalPlaces);
                  // The quote precision is capped at the sales precision. For example, 4 against 2
                  // becomes 2.
                  if (QuoteDecimalPlaces > SalesDecimalPlaces) QuoteDecimalPlaces = SalesDecimalPlaces;
              }

              // dBJSL comes from the XLXSBJDMX_JGBBJ cell, and this value drives the zero,
              // negative and below-CPBJ checks.
              double dBJSL = CMISproConvert.StrToFloat(QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_JGBBJ", e.Row).Text.Trim());
              double dCPBJ = CMISproConvert.StrToFloat(QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_CPBJ", e.Row).Text.Trim());
              double dZDXJJCL = CMISproConvert.StrToFloat(QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_ZDXJJCL", e.Row).Text.Trim());
              double dCPBJXJ = CMISproConvert.StrToFloat(QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_CPBJXJ", e.Row).Text.Trim());

              // Both sides pass through RoundX at QuoteDecimalPlaces, so the comparison uses that
              // precision and not the raw doubles. An empty colour switches the highlight off.
              if (RoundX(dCPBJXJ, QuoteDecimalPlaces) < RoundX(dCPBJ, QuoteDecimalPlaces) && !TempXjdColor.Equals(""))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_CPBJXJ", e.Row).Attributes["BackColor"] = TempXjdColor;
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_CPBJ", e.Row).Attributes["BackColor"] = TempXjdColor;
              }

              // This check can repaint the CPBJ cell set just above, and the SSBJ check further
              // down can repaint it again. Later writes win.
              if (RoundX(dCPBJ, QuoteDecimalPlaces) < RoundX(dBJSL, QuoteDecimalPlaces) && !BjdyBjtxsText.Equals(""))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_CPBJ", e.Row).Attributes["BackColor"] = BjdyBjtxsText;
              }
              // A zero price tints the whole row with the category colour. A negative price gets
              // the fixed red below instead, so the two never both apply.
              if (dBJSL == 0 && !BjqsTxsText.Equals("")) {//增加条件，如果报价为0
                  e.Row.BackColor = ColorTranslator.FromHtml(BjqsTxsText);
              }

              //增加条件，如果报价为负
              if (dBJSL < 0)
              {
                  e.Row.BackColor = ColorTranslator.FromHtml("#FF6E69");
              }

              // This comparison uses the unrounded value against MinUnitCostLimit, with no
              // precision step.
              if(dZDXJJCL < MinUnitCostLimit && !TempZdxjjclColor.Equals(""))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_ZDXJJCL", e.Row).Attributes["BackColor"] = TempZdxjjclColor;
              }

              // Both "Y" and "C" in the JGBBJTZ flag mark the price cell yellow.
              if (QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_JGBBJTZ", e.Row).Text.Trim().Equals("Y")
                  || QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_JGBBJTZ", e.Row).Text.Trim().Equals("C"))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_JGBBJ", e.Row).Attributes["BackColor"] = "#FFFF00";
              }

              if (QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_BJTJCZ", e.Row).Text.Trim().Equals("SSBJ"))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_CPBJ", e.Row).Attributes["BackColor"] = "#FFFF00";
              }

              if (CMISproConvert.StrToFloat(QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_BJDHQCLCB", e.Row).Text.Trim()) < 0)
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_BJDHQCLCB", e.Row).Attributes["ForeColor"] = "#ff0000";

              if (QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_BJDHQCLCBTZ", e.Row).Text.Trim().Equals("Y"))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_BJDHQCLCB", e.Row).Attributes["BackColor"] = "#FFFF00";
              }

              //突出显示客户品牌标准命中
              if (!ApprovalFactorIdBox.Text.Trim().Equals(""))
              {
                  // The highlighted column name is built from the box text. For example, "12"
                  // targets TZYZ_12.
                  if (QuoteDetailGrid.GetCellByFieldName("HasFDJL", e.Row).Text.Trim().Equals("Y"))
                  {
                      QuoteDetailGrid.GetCellByFieldName("TZYZ_" + ApprovalFactorIdBox.Text.Trim(), e.Row).Attributes["BackColor"] = "#8784F0";
                  }
              }

              //突出显示平均价格对比
              if (XLBJDUtils.GetQuoteConfigByMdId(100860000).WholesaleQuotePrice == "Y")
              {
                  if (QuoteDetailGrid.GetCellByFieldName("HasFDJL", e.Row).Text.Trim().Equals("Y"))
                  {
                      QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_PJJE", e.Row).Attributes["BackColor"] = "#8784F0";
                  }
              }

              //突出显示物料重复
              if (QuoteDetailGrid.GetCellByFieldName("CPCF", e.Row).Text.Trim().Equals("Y"))
              {
                  // CPCF marks the five item-identity cells. CPSLCF below marks the same cells
                  // plus the quantity cell, and GGSLCF marks only the spec and quantity cells.
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLXHID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLGGID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLBZID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLBZ_XLBZMS", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_DYDJID", e.Row).Attributes["BackColor"] = "#87CEFA";
              }

              if (QuoteDetailGrid.GetCellByFieldName("CPSLCF", e.Row).Text.Trim().Equals("Y"))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLXHID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLGGID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLBZID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLBZ_XLBZMS", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_DYDJID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_BJSL", e.Row).Attributes["BackColor"] = "#87CEFA";
              }

              if (QuoteDetailGrid.GetCellByFieldName("GGSLCF", e.Row).Text.Trim().Equals("Y"))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLGGID", e.Row).Attributes["BackColor"] = "#87CEFA";
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_BJSL", e.Row).Attributes["BackColor"] = "#87CEFA";
              }

              /******************报价包装提醒*********************/
              string sRestoreBZ = QuoteDetailGrid.GetCellByFieldName("BZTXYS", e.Row).Text.Trim();
              // BZTXYS holds the colour value itself, which is applied straight to both packaging
              // cells.
              if (!sRestoreBZ.Equals(""))
              {
                  QuoteDetailGrid.GetCellByFieldName("XLXSBJDMX_XLBZID", e.Row).Attributes["BackColor"] = sRestoreBZ;
                  QuoteDetailGrid.GetCellByFieldName("XLBZ_XLBZMS", e.Row).Attributes["BackColor"] = sRestoreBZ;
              }
          }

          // This block sits outside the data-row test, so it runs for every row the grid binds.
          double iBJXX = 0;

          int count = 20;
          for (int i = 1; i <= count; i++)
          {
              // The loop builds names TZYZ_BJ01 to TZYZ_BJ20 for the cells and BJ01 to BJ20 for
              // the rule keys.
              string sTZYZ_BJ = "TZYZ_BJ" + i.ToString("00");
              string sBJ = "BJ" + i.ToString("00");
              // The cell value is read before the rule lookup, so each of the 20 columns is read
              // even when it has no rule.
              iBJXX = CMISproConvert.StrToFloat(QuoteDetailGrid.GetCellByFieldName(sTZYZ_BJ, e.Row).Text.Trim());
              if (ValidationRules.ContainsKey(sBJ))
              {
                  //获取条件判断信息
                  TJYZEntity tTJYZEntity = ValidationRules[sBJ];
                  bool bHasDY = false;

                  //当报价列表价格的条件判断有为0值的情况没有判断，会导致后续无法自动初始化，所以判断0值不进行比较
                  double dMaxZZ = tTJYZEntity.ConditionUpperLimit;
                  double dMinZZ = tTJYZEntity.ConditionLowerLimit;

                  if ((dMinZZ != 0 && iBJXX < dMinZZ))
                      bHasDY = true;
                  if (dMaxZZ != 0 && iBJXX > dMaxZZ)
                      bHasDY = true;
                  //条件判断单独设置背景标记显示
                  if (bHasDY)
                  {
                      QuoteDetailGrid.GetCellByFieldName(sTZYZ_BJ, e.Row).Attributes["BackColor"] = "#FF4D4D";
                  }
              }
          }
          // The base handler runs after all the colouring, once per row.
          base.Grid_RowDataBound(sender, e);
      }
      #endregion

      /// <summary>
      /// 先通过Post之前的方法自定义源代码，将附件内容一次性保存
      /// </summary>
      protected override void BeforeAttach()
      {
          // These settings must be in place before base.BeforeAttach runs, because they tell it
          // which XLXSBJD row to update and which field and client box receive the attachment
          // count.
          _AttDoc.WorkTableName = "XLXSBJD";
          // The ID is quote-doubled here as in the delete check, because it is embedded in a
          // literal condition string.
          _AttDoc.UpdCondition = string.Format(" XLXSBJD_BJDID='{0}'", txtBJDID.Text.Trim().Replace("'", "''"));
          _AttDoc.FJSFieldName = "XLXSBJD_FJS";
          _AttDoc.FJSComponentName = AttachmentCountBox.ClientID;
          base.BeforeAttach();
      }
  }
}
