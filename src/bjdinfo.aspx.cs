/*
 * Handles two control events on the quote bill page. Toggling the tax-inclusive check converts the
 * header copper and aluminium prices between tax-inclusive and tax-exclusive. It then recalculates
 * each new detail row of QuoteDetailGrid from those prices through XLBJDUtils.GetBJDMXBaseJG and
 * CalcRow, stages the results with EditNewRow and applies them with one CommitEdit at the end.
 * Changing the sales manager reloads ReferrerCombo with the active salespeople under that manager,
 * or with all active salespeople when the manager is blank. Both handlers read settings through
 * GetOption and query the DBERP database.
 */
#region using
using System; using System.Web; using System.Data; using System.Collections.Specialized; using System.Collections.Generic;
using BraraRia.N_MISPRO; using BraraRia.N_MISPRO.Utility; using BraraRia.N_MISPRO.Data; using BraraRia.N_MISPRO.Cache; using BraraRia.N_MISPRO.Export;
using BraraRia.N_MODEL; using BraraRia.N_MODEL.Base; using BraraRia.N_MODEL.Page; using BraraRia.N_MODEL.Define; using BraraRia.N_MODEL.Report; using BraraRia.N_MODEL.Workflow;
using BraraRia.N_CONTROL; using BraraRia.N_CONTROL.Design;
using BraraRia.N_WORKFLOW; using BraraRia.N_WORKFLOW.Design; using BraraRia.N_WORKFLOW.Entity; using BraraRia.N_WORKFLOW.Export; using BraraRia.N_WORKFLOW.Design.Entity; using BraraRia.N_WORKFLOW.Design.Export; using BraraRia.N_WORKFLOW.Design.Model;
using System.Web.UI.WebControls.WebParts; using System.Web.UI.HtmlControls; using System.Web.UI;
using BraraRia.N_CONTROL.ClientScript; using BraraRia.N_CONTROL.RelationControl; using System.Web.UI.WebControls; using BraraRia.SalesQuote;

using System.Collections; using System.IO; 
using Newtonsoft.Json; using Newtonsoft.Json.Linq;
#endregion

namespace BraraRia.SalesQuote
{
	/// <summary>
	/// AspNetForm 是页面窗体
	/// 基础业务窗体，继承自BDOBillBase，业务类
	/// </summary>
	public partial class XLBJDInfo:BDOBillBase
	{
		#region 组件事件
		/// <summary>
		/// 触发事件：组件对象=含税 事件类型=CheckedChanged
		/// </summary>
		protected void chkJZBJHS_CheckedChanged(object sender, EventArgs e)
		{
			// txtJZBJHS mirrors the check state as Y or N, and this runs in every control state,
			// before the state test below.
			if(BaseQuoteCheck.Checked) txtJZBJHS.Text = "Y";
			else txtJZBJHS.Text = "N";

			// In any other control state only the flag text changes, and prices and rows are left
			// as they are.
			if (ControlState == TControlState.Normal || ControlState == TControlState.BeginEdit)
			{
				Dictionary<string,string> dicTJYZ = XLBJDUtils.GetTJYZIDXX("BJD");
				Dictionary<string,string> dicTYZZYZ = XLBJDUtils.GetTYZZYZIDXX("BJD");

				// The pricing category chosen in CategoryCombo supplies the material IDs and the
				// acquire source that are passed to every row calculation below.
				PricingCategoryInfo bjflxx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
				string sBJDHQTZCLID = bjflxx.InvestMaterialFetch;
				string sBJDHQTBJCLID = bjflxx.SubstituteMaterialId;
				string sBJDHQLBJCLID = bjflxx.LinkedMaterialId;
				string sBJDHQLY = bjflxx.QuoteAcquireSource;

				// If either metal price is still zero, both prices are loaded fresh for the quote
				// date, category, tax mode and institution instead of being converted, so both are
				// replaced even when only one was zero.
				if(CopperPrice.Value == 0 || AluminumPrice.Value == 0)
				{
					Dictionary<string,string> dicTLJ = GetMetalPricesByDate(QuoteDate.Text,CategoryCombo.SelectedValue.Trim(),BaseQuoteCheck.Checked,InstitutionCombo.SelectedValue.Trim());
					CopperPrice.Value = CMISproConvert.StrToFloat(dicTLJ["TJ"],0);
					AluminumPrice.Value = CMISproConvert.StrToFloat(dicTLJ["LJ"],0);
				}
				else
				{
					// Each metal has its own VAT rate, given as a percentage and looked up by its
					// material ID.
					double sTZRate = GetZZSLByBJCLID(sBJDHQTBJCLID);
					double sLZRate = GetZZSLByBJCLID(sBJDHQLBJCLID);

					// Checked means the prices become tax-inclusive. With a copper price of 100
					// and a rate of 13, 100*1.13 gives 113.00, and unchecking turns 113 back into
					// 113/1.13 = 100.00.
					if(BaseQuoteCheck.Checked)
					{
						CopperPrice.Value = NumberUtils.RoundX(CopperPrice.Value*(1 + sTZRate/100),2);
						AluminumPrice.Value = NumberUtils.RoundX(AluminumPrice.Value*(1 + sLZRate/100),2);
					}
					else
					{
						CopperPrice.Value = NumberUtils.RoundX(CopperPrice.Value/(1 + sTZRate/100),2);
						AluminumPrice.Value = NumberUtils.RoundX(AluminumPrice.Value/(1 + sLZRate/100),2);
					}
				}

				// Collects the factor in BjdFactorBox only if XLXSTZYZ marks it with pricing mode
				// JJ. Only the first returned row is read, so the list holds zero or one ID.
				List<string> dicTZYZ = new List<string>();
				TDatabase DB = TContextDatabases.GetDatabase("DBERP");
				SqlBuilder sql = new SqlBuilder(DB);
				sql.Clear();
				sql.Add(" select XLXSTZYZ_YZID,XLXSTZYZ_JJFS from XLXSTZYZ where XLXSTZYZ_JJFS = 'JJ' and  "
						+ CMISproDataBase.GetWhereEqual("XLXSTZYZ_YZID",BjdFactorBox.Text));
				DataSet ds = DB.OpenDataSet(sql);
				if(ds.Tables[0].Rows.Count > 0)
				{
					dicTZYZ.Add(ds.Tables[0].Rows[0]["XLXSTZYZ_YZID"].ToString().Trim());
				}

				// Option BJU055 is a percentage turned into a fraction, so 13 becomes 0.13. An
				// empty option gives 0, and a non-numeric one makes double.Parse throw. A zero
				// rate sets same, which skips the factor rescaling at the end of each row.
				double oldTZYZRate = string.IsNullOrEmpty(GetOption(100860000,"BJU055")) ? 0 : double.Parse(GetOption(100860000,"BJU055"))/100;
				bool same = oldTZYZRate == 0;

				// Only rows in NewRows are recalculated, and the metal prices already converted
				// above feed each row's base price.
				foreach(GridViewRow gvr in QuoteDetailGrid.NewRows)
				{
					string sXLXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLXHID",gvr).ToString().Trim();
					string sXLGG = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLGGID",gvr).ToString().Trim();
					string sXLBZ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLBZID",gvr).ToString().Trim();
					string sDYDJ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_DYDJID",gvr).ToString().Trim();
					string sJLDW = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JLDW",gvr).ToString().Trim();
					string bjly = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJLY",gvr).Trim();
					string wgcpbz = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_WGCPBZ",gvr).Trim();
					string jgbbj = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JGBBJ",gvr).Trim();
					string jgbjj = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JGBJJ",gvr).Trim();
					string clcb = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_CLCB",gvr).Trim();
					string bjdhqclcb = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJDHQCLCB",gvr).Trim();

					// Returns the row's base price, base markup, material cost and acquire-source
					// material cost, plus JZ01 to JZ20 when the row has markup factor values.
					Dictionary<string,double> dicMX = XLBJDUtils.GetBJDMXBaseJG("",QuoteDate.Text.Trim(),BaseQuoteCheck.Checked,SalesDecimalPlaces,CopperPrice.Value.ToString().Trim(),AluminumPrice.Value.ToString().Trim(),
						GetOption(100860000,"BJU003"),GetOption(100860000,"BJU018"),InstitutionCombo.SelectedValue.Trim(),txtBJLY.Text.Trim(),ClassIdList.Text.Trim(),
						CategoryCombo.SelectedValue.Trim(),sBJDHQLY,sBJDHQTZCLID,sBJDHQTBJCLID,sBJDHQLBJCLID,sXLXH,sXLGG,sXLBZ,sDYDJ,sJLDW,
						bjly,wgcpbz,jgbbj,jgbjj,clcb,bjdhqclcb);

					#region
					QuoteDetailGrid.EditNewRow(gvr.RowIndex,"XLXSBJDMX_JGBBJ",dicMX["XLXSBJDMX_JGBBJ"].ToString());
					// The base-price-adjusted flag is reset to N only when the row's quote source
					// is neither SSJGBBJ nor Y and the institution passes IsJGEJGB. In every other
					// case the flag keeps its value.
					if(!bjly.Equals("SSJGBBJ") && !bjly.Equals("Y") && XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
						QuoteDetailGrid.EditNewRow(gvr.RowIndex,"XLXSBJDMX_JGBBJTZ","N");
					// Stamps the row with the server time of this base price update.
					QuoteDetailGrid.EditNewRow(gvr.RowIndex,"XLXSBJDMX_JGBBJGXSJ",MISproUtils.GetServerTime().ToString().Trim());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_JGBJJ", dicMX["XLXSBJDMX_JGBJJ"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex,"XLXSBJDMX_CLCB",dicMX["XLXSBJDMX_CLCB"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex,"XLXSBJDMX_BJDHQCLCB",dicMX["XLXSBJDMX_BJDHQCLCB"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex,"XLXSBJDMX_BJDHQCLCBTZ","N");
               
					// JZ01 acts as the marker for the whole set. When it is present, JZ01 to JZ20
					// are joined with | and a fixed trailing 0, giving 21 fields, and the indexer
					// expects JZ02 to JZ20 to be present as well. Without JZ01 the list is
					// cleared.
					if(dicMX.ContainsKey("JZ01"))
					{
						QuoteDetailGrid.EditNewRow(gvr.RowIndex,"UpdJJYZList",dicMX["JZ01"].ToString().Trim() + "|" + dicMX["JZ02"].ToString().Trim() + "|" + dicMX["JZ03"].ToString().Trim() + "|"
							+ dicMX["JZ04"].ToString().Trim() + "|" + dicMX["JZ05"].ToString().Trim() + "|" + dicMX["JZ06"].ToString().Trim() + "|" + dicMX["JZ07"].ToString().Trim() + "|"
							+ dicMX["JZ08"].ToString().Trim() + "|" + dicMX["JZ09"].ToString().Trim() + "|" + dicMX["JZ10"].ToString().Trim() + "|" + dicMX["JZ11"].ToString().Trim() + "|"
							+ dicMX["JZ12"].ToString().Trim() + "|" + dicMX["JZ13"].ToString().Trim() + "|" + dicMX["JZ14"].ToString().Trim() + "|" + dicMX["JZ15"].ToString().Trim() + "|"
							+ dicMX["JZ16"].ToString().Trim() + "|" + dicMX["JZ17"].ToString().Trim() + "|" + dicMX["JZ18"].ToString().Trim() + "|" + dicMX["JZ19"].ToString().Trim() + "|"
							+ dicMX["JZ20"].ToString().Trim() + "|" + "0");
					}
					else
					{
						QuoteDetailGrid.EditNewRow(gvr.RowIndex,"UpdJJYZList","");
					}
					#endregion

					// CalcRow produces the quote price, amount, price difference and settlement
					// figures, using both factor dictionaries loaded at the start and the
					// category's product quote decimals.
					Dictionary<string,double> calcMXM = CalcRow(gvr,dicTJYZ,dicTYZZYZ,bjflxx.ProductQuoteDecimals);
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_BJXJKD", calcMXM["XLXSBJDMX_BJXJKD"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_BJXJJJ", calcMXM["XLXSBJDMX_BJXJJJ"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XJBJCE", calcMXM["XJBJCE"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_TZQCPBJ", calcMXM["XLXSBJDMX_TZQCPBJ"].ToString());
					// The adjusted product price is the only value here written with a fixed
					// six-decimal format.
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_TZCPBJ", calcMXM["XLXSBJDMX_TZCPBJ"].ToString("F6"));
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_CPBJ", calcMXM["XLXSBJDMX_CPBJ"].ToString());
					// Marks the row as priced from the base price and calculated from adjusted
					// factors, and the following lines store the results, including clearing the
					// manual flag on the material cost difference rate.
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_BJLY", "JGBBJ");
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_BJTJCZ", "TJYZJS");
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_TZQBJJE", calcMXM["XLXSBJDMX_TZQBJJE"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_BJJE", calcMXM["XLXSBJDMX_BJJE"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "TZHDJ", calcMXM["TZHDJ"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_JGBBJJCL", calcMXM["XLXSBJDMX_JGBBJJCL"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_JGBBJJCE", calcMXM["XLXSBJDMX_JGBBJJCE"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_CLCBJCL", calcMXM["XLXSBJDMX_CLCBJCL"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_JGBBJLJJCL", calcMXM["XLXSBJDMX_JGBBJLJJCL"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_CLCBJCLSDBZ", "N");
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_TZQZDXJ", calcMXM["XLXSBJDMX_TZQZDXJ"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_TZZDXJ", calcMXM["XLXSBJDMX_TZZDXJ"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_ZDXJ", calcMXM["XLXSBJDMX_ZDXJ"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_JSJG", calcMXM["XLXSBJDMX_JSJG"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_JSJJE", calcMXM["XLXSBJDMX_JSJJE"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_JSJJCL", calcMXM["XLXSBJDMX_JSJJCL"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_ZDXJJCL", calcMXM["XLXSBJDMX_ZDXJJCL"].ToString());
					QuoteDetailGrid.EditNewRow(gvr.RowIndex, "XLXSBJDMX_ZDXJJE", calcMXM["XLXSBJDMX_ZDXJJE"].ToString());

					// Rescales each matching adjusted-factor column TZYZ_<id> by the BJU055 rate.
					// It divides when switching to tax-exclusive and multiplies when switching to
					// tax-inclusive, so with a rate of 0.13 a value of 1.13 becomes 1.000000 after
					// unchecking. A non-numeric cell makes double.Parse throw.
					if(!same)
					{
						foreach(string yzid in dicTZYZ)
						{
							string[] temp = yzid.Split('|');
							if(temp.Length == 0) continue;

							if(!BaseQuoteCheck.Checked) QuoteDetailGrid.EditNewRow(gvr.RowIndex, "TZYZ_"+temp[0],
								NumberUtils.RoundX(double.Parse(QuoteDetailGrid.GetValueByFieldName("TZYZ_" + temp[0],gvr).ToString().Trim())/(1+oldTZYZRate),6).ToString());
							else QuoteDetailGrid.EditNewRow(gvr.RowIndex, "TZYZ_"+temp[0],
								NumberUtils.RoundX(double.Parse(QuoteDetailGrid.GetValueByFieldName("TZYZ_" + temp[0],gvr).ToString().Trim())*(1+oldTZYZRate),6).ToString());
						}
					}
				}

				// All staged row edits are applied together here, after every new row has been
				// processed.
				QuoteDetailGrid.CommitEdit();
			}
		}


		/// <summary>
		/// 触发事件：组件对象=销售经理 事件类型=SelectedIndexChanged
		/// </summary>
		protected void cbxXSJLMC_SelectedIndexChanged(object sender, EventArgs e)
		{
			//根据选中的值关联显示第二个下拉的值
			TDatabase DB = TContextDatabases.GetDatabase("DBERP");
			// Both branches repopulate ReferrerCombo from XSY and skip salespeople whose XSY_TYBZ
			// flag is Y.
			SqlBuilder sql = new SqlBuilder(DB);

			// A blank manager selection lists every active salesperson instead of one manager's
			// team.
			if(SalesManagerCombo.SelectedValue.Trim().Equals(""))
			{
				sql.Clear();
				sql.Add("select XSY_TXY,XSY_ZJM,XSY_SJ from XSY where isnull(XSY_TYBZ,' ')<>'Y' ");
				// When option HJU006 is set, the list is limited to that XSY_BMID value plus
				// salespeople with an empty XSY_BMID.
				if(!string.IsNullOrEmpty(GetOption(100860000,"HJU006").Trim()))
				{
					//销售部门ID不为空
					sql.Add(" and (" + CMISproDataBase.GetWhereEqual("XSY_BMID",GetOption(100860000,"HJU006").Trim()));
					// Closes the parenthesis opened above, so the OR stays inside the department
					// test and cannot bypass the XSY_TYBZ filter.
					sql.Add(" or isnull(XSY_BMID, ' ') = ' ')");
				}
				sql.Add(" order by XSY_ZJM,XSY_TXY");
				DataSet dsTXY = DB.OpenDataSet(sql);

				// The old items are cleared first. When the query returns no rows the combo stays
				// empty, without even the blank item.
				ReferrerCombo.ClearItems();
				if(dsTXY.Tables[0].Rows.Count > 0)
				{
					//加入空行，具有清空控件效果
					ReferrerCombo.Items.Add(new ListItem("",""));
					for(int i=0;i<dsTXY.Tables[0].Rows.Count;i++)
					{
						string sTXY = dsTXY.Tables[0].Rows[i][0].ToString().Trim();
						string sZJM = dsTXY.Tables[0].Rows[i][1].ToString().Trim();
						string sSJ = dsTXY.Tables[0].Rows[i][2].ToString().Trim();

						// A salesperson without a stored XSY_ZJM gets one derived from the name by
						// ConvertZJM.
						if(sZJM.Equals("")) sZJM = CMISproConvert.ConvertZJM(sTXY).Trim();
						// Each item displays ZJM|name|XSY_SJ, and its value is the name alone.
						ReferrerCombo.Items.Add(new ListItem(sZJM + "|" + sTXY + "|" + sSJ,sTXY));
					}
				}
			}
			else
			{
				sql.Clear();
				// The self-join maps each salesperson's XSY_SJXSYBH to the XSY row with that
				// XSY_XSYBH, so that row's name can be matched against the manager selected in
				// SalesManagerCombo.
				sql.Add("select XSY_TXY,XSY_ZJM,XSY_SJ from XSY left join (select XSY_TXY as SJXSYMC, XSY_XSYBH as XSYBH from XSY) SJ on SJ.XSYBH=XSY_SJXSYBH");
				sql.Add(" where isnull(XSY_TYBZ,' ')<>'Y' and SJ.SJXSYMC=:pSJXSYMC ");
				if(!string.IsNullOrEmpty(GetOption(100860000,"HJU006").Trim()))
				{
					//销售部门ID不为空
					sql.Add(" and (" + CMISproDataBase.GetWhereEqual("XSY_BMID",GetOption(100860000,"HJU006").Trim()));
					sql.Add(" or isnull(XSY_BMID, ' ') = ' ')");
				}
				sql.Add(" order by XSY_ZJM,XSY_TXY");
				// The manager name is bound as parameter pSJXSYMC rather than concatenated into
				// the SQL.
				sql.ParamByName("pSJXSYMC").Value = SalesManagerCombo.SelectedValue.Trim();

				DataSet dsTXY = DB.OpenDataSet(sql);

				ReferrerCombo.ClearItems();
				if(dsTXY.Tables[0].Rows.Count > 0)
				{
					//加入空行，具有清空控件效果
					ReferrerCombo.Items.Add(new ListItem("",""));
					for(int i=0;i<dsTXY.Tables[0].Rows.Count;i++)
					{
						string sTXY = dsTXY.Tables[0].Rows[i][0].ToString().Trim();
						string sZJM = dsTXY.Tables[0].Rows[i][1].ToString().Trim();
						string sSJ = dsTXY.Tables[0].Rows[i][2].ToString().Trim();

						if(sZJM.Equals("")) sZJM = CMISproConvert.ConvertZJM(sTXY).Trim();
						// Uses the same item format as the blank-manager branch, so in both
						// branches the selected value is the salesperson name.
						ReferrerCombo.Items.Add(new ListItem(sZJM + "|" + sTXY + "|" + sSJ,sTXY));
					}
				}
			}
		}
		#endregion
	}
}
