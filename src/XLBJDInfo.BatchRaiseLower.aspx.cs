/*
 * Applies a percentage raise or cut to the unit prices of a sales quote's detail lines with one
 * SQL UPDATE on XLXSBJDMX. Each handler reads the pricing category for price decimals and markup
 * types. It picks the target lines from txtPLSZAll (checked rows, the selected row, or the whole
 * quote), then builds SET clauses so the database recomputes price, amounts and markup ratios per
 * row. The update runs in a DBERP transaction that is rolled back on an exception. The detail grid
 * is then reloaded through btnRefreshDRBJDMX_Click.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Cryptography;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL.Common;
using Newtonsoft.Json;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL;
using BraraRia.N_PUBLIC;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL.Dic;
using BraraRia.N_MODEL.AppControl;
using BraraRia.N_MISPRO.Resource;
using BraraRia.N_MISPROAS;
using BraraRia.N_WORKFLOW;



namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Raises prices by the rate in UpwardRateField. When no usable line is chosen, the early
        /// returns leave both the database and the grid untouched.
        /// </summary>
        protected void btnRefreshBJSF_Click(object sender, EventArgs e) {  //批量调价-上浮
			PricingCategoryInfo clsXXB = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
			string strJHDID = txtBJDID.Text.Trim();
			string strUpdCPBJ = UpwardRateField.Value;
			string BJJCLLX = clsXXB.QuoteBaseMaterialType;
			string LJJCLLX = clsXXB.AccessoryMaterialType;
			TDatabase database = TContextDatabases.GetDatabase("DBERP");
			SqlBuilder sql = new SqlBuilder(database);
			string strFPHM = "";
			// Mode "N" works on the grid's checked rows. Mode "D" works on the selected row. With
			// any other mode strFPHM stays empty.
			if (txtPLSZAll.Value.Trim().Equals("N"))
			{
				if (QuoteDetailGrid.CheckBox && !string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
				{
					// CheckedRows holds comma-separated row indexes. Each one is mapped to that
					// row's XLXSBJDMX_XH value, and blank or "0" values are skipped. If no value
					// remains, the handler returns without updating.
					string[] pt = QuoteDetailGrid.CheckedRows.Split(new char[] { ',' });
					foreach (string text3 in pt)
					{
						int iRow = CMISproConvert.StrToInt(text3.Trim());
						string strFPHMther = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", iRow);
						if (!strFPHMther.Equals("") && !strFPHMther.Equals("0"))
						{
							strFPHM = strFPHM + strFPHMther + ",";
						}
					}
					strFPHM = strFPHM.TrimEnd(new char[] { ',' });
					if (strFPHM.Trim().Equals(""))
						return;
				}
				else
				{
					return;
				}
			}
			else if (txtPLSZAll.Value.Trim().Equals("D"))
			{
				strFPHM = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid.SelectedIndex);
				if (strFPHM == null || strFPHM.Trim().Equals("") || strFPHM.Trim().Equals("0"))
					return;
			}

			string XSDJWS = clsXXB.ProductQuoteDecimals;
			// Turns the decimal count into the price step. For example, "2" gives 10^-2, written
			// as "0.010000000", and "3" gives "0.001000000". Each RoundFix(x/step,0)*step below
			// puts a price on a multiple of this step.
			string XSWWZB = Math.Pow(10, 1 * (-1) * CMISproConvert.StrToFloat(XSDJWS)).ToString("F9");

			try
			{
				database.BeginTrans();

				// Mode "UM" multiplies the price by (1+rate/100). Any other mode divides it by
				// (1-rate/100). For example, with price 50 and rate 10, "UM" gives 55, and the
				// other mode gives 55.555…, which is then put on the step.
				string strBJSFTJFS = XLBJDUtils.GetQuoteStatMode();  //获取参数-单价上浮计算方式
				string strUpdBJJE = "";
				string strVar = "";
				if (strBJSFTJFS.Equals("UM"))
				{
					strVar = "XLXSBJDMX_CPBJ*(1+:pUpdCPBJ/100.0)";
					// strUpdBJJE is the new line amount: quantity times the stepped new price,
					// plus XLXSBJDMX_TZBJJE, rounded to 2 places. For example, quantity 3, price
					// 55 and TZBJJE 0 give 165. The expression is pasted as text into several
					// clauses below, so each copy contains :pUpdCPBJ.
					strUpdBJJE = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ*(1+:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", XSWWZB);
				}
				else
				{
					strVar = "XLXSBJDMX_CPBJ/(1-:pUpdCPBJ/100.0)";
					strUpdBJJE = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ/(1-:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", XSWWZB);
				}

				//批量updete
				sql.Clear();
				sql.Add("update XLXSBJDMX set ");
				sql.Add(string.Format("XLXSBJDMX_CPBJ=RoundFix(" + strVar + "/{0},0)*{0},", XSWWZB));
				// Percent change of the new price against XLXSBJDMX_TZQCPBJ, kept to 15 places.
				// For example, from 50 to 55 gives 10. A zero base gives 0 instead of dividing by
				// zero.
				sql.Add(string.Format("XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*(RoundFix(" + strVar + "/{0},0)*{0}-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),", XSWWZB));
				// Quantity times the new price, without the TZBJJE addition that BJJE includes.
				sql.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_BJSL*(RoundFix(" + strVar + "/{0},0)*{0}),2),", XSWWZB));
				sql.Add(" XLXSBJDMX_BJXJKD = 0, XLXSBJDMX_BJXJJJ = 0, ");
				sql.Add("XLXSBJDMX_BJJE=" + strUpdBJJE + ",");
				// The markup type decides how the ratio (JCL) and the amount (JCE) are measured
				// against the cost JGBBJ*BJSL. Every CASE returns 0 when its divisor would be
				// zero.
				if (BJJCLLX.Equals("1"))
				{ //成本加成百分比
					// Margin on the new amount. For example, amount 165 and cost 120 give
					// 100*45/165 = 27.27. JCE is amount minus the cost rounded to 2 places, put on
					// the price step.
					sql.Add("XLXSBJDMX_JGBBJJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
					sql.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix((" + strUpdBJJE + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2))/{0},0)*{0}, ", XSWWZB));
				}
				else if (BJJCLLX.Equals("2"))
				{  //直接加成金额
					// Shortfall of the amount below cost, measured as a percent of cost, with JCE
					// as cost minus amount.
					sql.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + strUpdBJJE + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
					sql.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix((RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + strUpdBJJE + ")/{0},0)*{0}, ", XSWWZB));
				}
				else if (BJJCLLX.Equals("3"))
				{  //成本价加成百分比(不含税)
					// Cost as a percent of the amount. No markup amount is kept for this type.
					sql.Add("XLXSBJDMX_JGBBJJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
					sql.Add("XLXSBJDMX_JGBBJJCE =0, ");
				}
				else if (BJJCLLX.Equals("4"))
				{  //成本价加成百分比(含税)
					// Markup over cost. For example, amount 165 and cost 120 give 100*45/120 =
					// 37.5.
					sql.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
					sql.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix((" + strUpdBJJE + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2))/{0},0)*{0}, ", XSWWZB));
				}
				else
				{
					sql.Add("XLXSBJDMX_JGBBJJCL=0,");
					sql.Add("XLXSBJDMX_JGBBJJCE=0,");
				}

				// Same measures for the material-cost ratio CLCBJCL. Type 1 uses XLXSBJDMX_CLCB,
				// and types 2–4 use XLXSBJDMX_BJDHQCLCB. Types 1, 2 and 4 divide by the amount,
				// and type 3 divides by cost.
				if (LJJCLLX.Equals("1"))
				{   //自营店实际成本加成百分比
					sql.Add("XLXSBJDMX_CLCBJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
				}
				else if (LJJCLLX.Equals("2"))
				{
					sql.Add("XLXSBJDMX_CLCBJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
				}
				else if (LJJCLLX.Equals("3"))
				{
					sql.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
				}
				else if (LJJCLLX.Equals("4"))
				{
					sql.Add("XLXSBJDMX_CLCBJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
				}
				else
				{
					sql.Add("XLXSBJDMX_CLCBJCL=0,");
				}
				// Tags the row with the last adjustment operation and clears the CLCBJCLSDBZ flag.
				sql.Add("XLXSBJDMX_BJTJCZ = 'BJSFJS',");
				// This is the last SET clause, so it has no trailing comma. Any clause added after
				// it must add a comma here.
				sql.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
				sql.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
				// An empty list means every line of the quote is repriced. This happens when the
				// mode is neither "N" nor "D".
				if (!strFPHM.Trim().Equals(""))
					sql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", strFPHM));
				// Rows whose XLXSBJDMX_BJSDBZ is 'Y' are left out. A NULL is treated as 'N', so
				// those rows are updated.
				sql.Add("   and isnull(XLXSBJDMX_BJSDBZ,'N')<>'Y'");
				// One value is bound for :pUpdCPBJ, and the embedded expressions use it in several
				// places.
				sql.ParamByName("pUpdCPBJ").Value = CMISproConvert.StrToFloat(strUpdCPBJ);
				sql.ParamByName("pBJDID").Value = strJHDID;
				database.ExecSQL(sql);

				database.CommitTrans();

			}
			catch (Exception E)
			{   //异常
				ShowMessage("批量调价-上浮出现错误，请联系系统管理员！" + E.Message);
				// The rollback runs after the message, and the grid refresh below still runs.
				database.RollbackTrans();
			}

			// Reloads the grid from the database after a commit or a rollback, so it shows the
			// stored prices.
			btnRefreshDRBJDMX_Click(null, null);
		}

        /// <summary>
        /// Lowers prices by the rate in DownwardRateField. It follows the same selection,
        /// transaction and refresh steps as btnRefreshBJSF_Click.
        /// </summary>
        protected void btnRefreshBJXF_Click(object sender, EventArgs e) {  //批量调价-下浮
			PricingCategoryInfo clsXXB = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
			string strJHDID = txtBJDID.Text.Trim();
			string strUpdCPBJ = DownwardRateField.Value;
			string BJJCLLX = clsXXB.QuoteBaseMaterialType;
			string LJJCLLX = clsXXB.AccessoryMaterialType;
			TDatabase database = TContextDatabases.GetDatabase("DBERP");
			SqlBuilder sql = new SqlBuilder(database);
			string strFPHM = "";
			if (txtPLSZAll.Value.Trim().Equals("N"))
			{
				if (QuoteDetailGrid.CheckBox && !string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
				{
					string[] pt = QuoteDetailGrid.CheckedRows.Split(new char[] { ',' });
					foreach (string text3 in pt)
					{
						int iRow = CMISproConvert.StrToInt(text3.Trim());
						string strFPHMther = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", iRow);
						if (!strFPHMther.Equals("") && !strFPHMther.Equals("0"))
						{
							strFPHM = strFPHM + strFPHMther + ",";
						}
					}
					strFPHM = strFPHM.TrimEnd(new char[] { ',' });
					if (strFPHM.Trim().Equals(""))
						return;
				}
				else
				{
					return;
				}
			}
			else if (txtPLSZAll.Value.Trim().Equals("D"))
			{
				strFPHM = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid.SelectedIndex);
				if (strFPHM == null || strFPHM.Trim().Equals("") || strFPHM.Trim().Equals("0"))
					return;
			}

			string XSDJWS = clsXXB.ProductQuoteDecimals;
			string XSWWZB = Math.Pow(10, 1 * (-1) * CMISproConvert.StrToFloat(XSDJWS)).ToString("F9");

			try
			{
				database.BeginTrans();

				// Mode "DD" divides the price by (1+rate/100). Any other mode multiplies it by
				// (1-rate/100). For example, with price 55 and rate 10, "DD" gives 50, and the
				// other mode gives 49.5 before it is put on the step.
				string strBJXFTJFS = XLBJDUtils.GetQuoteSubtotalMode();  //获取参数-单价下浮计算方式
				string strUpdBJJE = "";
				string strVar = "";
				if (strBJXFTJFS.Equals("DD"))
				{
					strVar = "XLXSBJDMX_CPBJ/(1+:pUpdCPBJ/100.0)";
					strUpdBJJE = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ/(1+:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", XSWWZB);
				}
				else
				{
					strVar = "XLXSBJDMX_CPBJ*(1-:pUpdCPBJ/100.0)";
					strUpdBJJE = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ*(1-:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", XSWWZB);
				}

				//批量updete
				sql.Clear();
				sql.Add("update XLXSBJDMX set ");
				// These SET clauses match the raise handler's clauses. Only strVar differs, so a
				// change to one handler's formulas should be made in both.
				sql.Add(string.Format("XLXSBJDMX_CPBJ=RoundFix(" + strVar + "/{0},0)*{0},", XSWWZB));
				sql.Add(string.Format("XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*(RoundFix(" + strVar + "/{0},0)*{0}-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),", XSWWZB));
				sql.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_BJSL*(RoundFix(" + strVar + "/{0},0)*{0}),2),", XSWWZB));
				sql.Add(" XLXSBJDMX_BJXJKD = 0, XLXSBJDMX_BJXJJJ = 0, ");
				sql.Add("XLXSBJDMX_BJJE=" + strUpdBJJE + ",");
				if (BJJCLLX.Equals("1"))
				{ //成本加成百分比
					sql.Add("XLXSBJDMX_JGBBJJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
					sql.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix((" + strUpdBJJE + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2))/{0},0)*{0}, ", XSWWZB));
				}
				else if (BJJCLLX.Equals("2"))
				{  //直接加成金额
					sql.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + strUpdBJJE + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
					sql.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix((RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + strUpdBJJE + ")/{0},0)*{0}, ", XSWWZB));
				}
				else if (BJJCLLX.Equals("3"))
				{  //成本价加成百分比(不含税)
					sql.Add("XLXSBJDMX_JGBBJJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
					sql.Add("XLXSBJDMX_JGBBJJCE =0, ");
				}
				else if (BJJCLLX.Equals("4"))
				{  //成本价加成百分比(含税)
					sql.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
					sql.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix((" + strUpdBJJE + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2))/{0},0)*{0}, ", XSWWZB));
				}
				else
				{
					sql.Add("XLXSBJDMX_JGBBJJCL=0,");
					sql.Add("XLXSBJDMX_JGBBJJCE=0,");
				}

				if (LJJCLLX.Equals("1"))
				{   //自营店实际成本加成百分比
					sql.Add("XLXSBJDMX_CLCBJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
				}
				else if (LJJCLLX.Equals("2"))
				{
					sql.Add("XLXSBJDMX_CLCBJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
				}
				else if (LJJCLLX.Equals("3"))
				{
					sql.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + strUpdBJJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
				}
				else if (LJJCLLX.Equals("4"))
				{
					sql.Add("XLXSBJDMX_CLCBJCL =case when " + strUpdBJJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + strUpdBJJE + "),2) end,");
				}
				else
				{
					sql.Add("XLXSBJDMX_CLCBJCL=0,");
				}
				// 'BJXFJS' marks rows changed by a cut, as 'BJSFJS' marks rows changed by a raise.
				sql.Add("XLXSBJDMX_BJTJCZ = 'BJXFJS',");
				sql.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
				sql.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
				// An empty strFPHM here means every unlocked line of the quote is updated.
				if (!strFPHM.Trim().Equals(""))
					sql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", strFPHM));
				sql.Add("   and isnull(XLXSBJDMX_BJSDBZ,'N')<>'Y'");
				sql.ParamByName("pUpdCPBJ").Value = CMISproConvert.StrToFloat(strUpdCPBJ);
				sql.ParamByName("pBJDID").Value = strJHDID;
				database.ExecSQL(sql);

				database.CommitTrans();

			}
			catch (Exception E)
			{   //异常
				// The message appends the whole exception text, not just its message.
				ShowMessage("批量调价-下浮出现错误，请联系系统管理员！"+E);
				database.RollbackTrans();
			}
			// Runs after both a commit and a rollback, so the grid matches the database.
			btnRefreshDRBJDMX_Click(null, null);
        }
    }
}
