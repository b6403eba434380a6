/*
 * Sets up new detail rows in the quote grid, either as a blank row or as a copy of an existing
 * row. Both handlers first make sure the master record holds the category coefficient settings,
 * loading them from XLBJDUtils when BjdFactorBox is empty. They then rebuild the popup item grid
 * from those master fields. A blank row also gets a default unit and quantity, maintainer fields,
 * an optional default package, and "TZYZ_" adjustment factors from several lookups. A copied row
 * gets its sequence columns reset and its maintainer fields refreshed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_WORKFLOW;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPROAS;

namespace BraraRia.SalesQuote
{
	/// <summary>
	/// Summary description for XLBJDInfo.
	/// </summary>
	public partial class XLBJDInfo : BDOBillBase
	{
		/// <summary>
		/// Handles a blank new row. It reads and fills master fields through e.MasterDataSet and
		/// returns column values for the row as name/value pairs in e.ResultPairs.
		/// </summary>
		protected void grdXLBJDMX_NewRecord(object sender, NewRecordEventArgs e)
		{
			//报价分类获得
			PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(e.MasterDataSet["CategoryCombo"].Trim());
			// The hidden list depends on the category and on which of the three page flags equal
			// "Y". It is passed to InitGrid as the last argument.
			String strHidJSLMList = XLBJDUtils.GetHidJSLMList(e.MasterDataSet["CategoryCombo"].Trim(),IsXjyFlag.Value.Equals("Y"),IsSjyFlag.Value.Equals("Y"),IsHjyFlag.Value.Equals("Y"));
			// The category coefficients are loaded only while BjdFactorBox is empty. After the first
			// line is added, the master fields hold them and later adds skip the lookup. If the
			// category changes, these fields are not refreshed here.
			if(e.MasterDataSet["BjdFactorBox"].Trim().Equals(""))
			{
				// GetBJDYZ must return every key read below, because a missing key makes the
				// dictionary indexer throw.
				Dictionary<String,String> dicOUT = XLBJDUtils.GetBJDYZ(e.MasterDataSet["CategoryCombo"].Trim());
				e.MasterDataSet["BjdFactorBox"] = dicOUT["BJDYZ"];
				e.MasterDataSet["txtTJYSList"] = dicOUT["TJYSList"];
				e.MasterDataSet["txtYZWPIDList"] = dicOUT["YZWPIDList"];
				e.MasterDataSet["txtReadOnlyYZ"] = dicOUT["ReadOnlyYZ"];
				e.MasterDataSet["txtZDWPIDList"] = dicOUT["ZDWPIDList"];
				e.MasterDataSet["ApprovalFactorIdBox"] = dicOUT["PFYZ"];
				e.MasterDataSet["BzApprovalFactorIdBox"] = dicOUT["BZPFYZ"];
				e.MasterDataSet["BomFactorBox"] = dicOUT["BTYZ"];
				e.MasterDataSet["SalesAmountBox"] = dicOUT["XSJEYZ"];
				// These two values come from the category info fetched at the top, not from the
				// coefficient dictionary.
				e.MasterDataSet["AdjustPriceBox"] = tBJFLXX.InvestPriceBookQuote;
				e.MasterDataSet["AdjustBjdPathBox"] = tBJFLXX.InvestQuoteAcquirePath;
			}
			
			//初始化弹出物品表格
			InitGrid(e.MasterDataSet["CategoryCombo"].Trim(), SalesDecimalPlaces, e.MasterDataSet["BjdFactorBox"].Trim(),e.MasterDataSet["txtYZWPIDList"].Trim(),e.MasterDataSet["AdjustPriceBox"].Trim(),e.MasterDataSet["AdjustBjdPathBox"].Trim(),
			         e.MasterDataSet["txtReadOnlyYZ"].Trim(),e.MasterDataSet["txtZDWPIDList"].Trim(),e.MasterDataSet["ApprovalFactorIdBox"].Trim(),strHidJSLMList);
			// The result may hold several parts separated by '|'. The factor lookup at the end
			// uses only the first part.
			string strYSID = GetYSIDXX("BK");
			// The default unit is the BJU003 option, and the quantity starts at "0". The
			// first-line values below can replace both.
			string strJLDW = base.GetOption(100860000, "BJU003");
			string strBJSL = "0";
			// When the quote config flag is "Y", every new row reuses the unit and quantity of the
			// first saved line.
			if(XLBJDUtils.GetQuoteConfigByMdId(100860000).QuoteQtyDefaultFlag == "Y")
			{
				//首次新增的加载一次
				if(e.MasterDataSet["txtFirstJLDW"].Trim().Equals("") && e.MasterDataSet["txtFirstBJSL"].ToString().Trim().Equals(""))
				{
					TDatabase db = TContextDatabases.GetDatabase("DBERP");
					SqlBuilder sql = new SqlBuilder(db);
					sql.Clear();
					// Sorting by XLXSBJDMX_XSSX with top 1 picks the line with the lowest sort
					// value. Column 0 is the quantity and column 1 the unit, which is why the
					// indexes look swapped below.
					sql.Add("select top 1 XLXSBJDMX_BJSL,XLXSBJDMX_JLDW from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID order by XLXSBJDMX_XSSX ");
					sql.ParamByName("pBJDID").Value = e.MasterDataSet["txtBJDID"].Trim();
					DataSet ds = db.OpenDataSet(sql);
					// If the quote has no saved lines yet, the cache stays empty and the defaults
					// apply. For example, a stored first line of (5, KG) gives quantity "5" and
					// unit "KG", while no lines gives the option unit and "0".
					if(ds.Tables[0].Rows.Count > 0)
					{
						e.MasterDataSet["txtFirstJLDW"] = ds.Tables[0].Rows[0][1].ToString().Trim();
						e.MasterDataSet["txtFirstBJSL"] = ds.Tables[0].Rows[0][0].ToString().Trim();
					}
				}
				strJLDW = e.MasterDataSet["txtFirstJLDW"].Trim().Equals("") ? strJLDW : e.MasterDataSet["txtFirstJLDW"].Trim();
				strBJSL = e.MasterDataSet["txtFirstBJSL"].ToString().Trim().Equals("") ? strBJSL : e.MasterDataSet["txtFirstBJSL"].ToString().Trim();
			}
			
			e.ResultPairs.Add("XLXSBJDMX_XLYSID", strYSID);
			e.ResultPairs.Add("XLXSBJDMX_JLDW", strJLDW);
			e.ResultPairs.Add("XLXSBJDMX_BJSL", strBJSL);
			
            // DateTime.Now.ToString() formats the time with the server's current culture.
            e.ResultPairs.Add("XLXSBJDMX_WHR", CurSession.UserName.Trim());
            e.ResultPairs.Add("XLXSBJDMX_WHRID", CurSession.UserId.Trim());
            e.ResultPairs.Add("XLXSBJDMX_WHSJ", DateTime.Now.ToString().Trim());
            
            string defBZID = XLBJDUtils.GetDefaultXLBZID();
            // The default package is applied only when the ID is non-empty and not "FirstBZ".
            // Otherwise no package columns are returned.
            if((!defBZID.Equals(""))&&(!defBZID.Equals("FirstBZ")))
            {
	            e.ResultPairs.Add("XLXSBJDMX_XLBZID", GetXLBZXX(defBZID));
	            e.ResultPairs.Add("XLBZ_XLBZMS", GetXLBZMS(defBZID));
            }
            
			// Each factor lookup returns key/number pairs. Every pair is returned as "TZYZ_" plus
			// the key, with the number formatted by double.ToString().
			Dictionary<string,double> dicTZYZ = XLBJDUtils.GetBJDYZZ0(e.MasterDataSet["CategoryCombo"].Trim(), false, false, base.GetOption(100860000, "BJU003"), base.GetOption(100860000, "BJU003"), "", "", "", "", e.MasterDataSet["txtBJDID"].Trim());
			foreach(string strKey in dicTZYZ.Keys)
			{
				e.ResultPairs.Add("TZYZ_" + strKey, dicTZYZ[strKey].ToString());
			}
			// Each of the next three lookups runs only if the master set contains its field, so
			// pages without that field skip it.
			if(e.MasterDataSet.ContainsKey("BillTypeComboBox"))
			{
				string strPJLX = e.MasterDataSet["BillTypeComboBox"].Trim();
				Dictionary<string,double> dicPJLX = XLBJDUtils.GetBJDYZZ1(e.MasterDataSet["CategoryCombo"].Trim(), strPJLX, base.GetOption(100860000, "BJU003"), base.GetOption(100860000, "BJU003"), "", "", "", "", e.MasterDataSet["txtBJDID"].Trim());
				foreach(string strKey in dicPJLX.Keys)
				{
					e.ResultPairs.Add("TZYZ_" + strKey, dicPJLX[strKey].ToString());
				}
			}
			if(e.MasterDataSet.ContainsKey("PaymentTermCombo"))
			{
				string strFKQXNR = e.MasterDataSet["PaymentTermCombo"].Trim();
				Dictionary<string,double> dicFKQX = XLBJDUtils.GetBJDYZZ8(e.MasterDataSet["CategoryCombo"].Trim(), strFKQXNR, base.GetOption(100860000, "BJU003"), base.GetOption(100860000, "BJU003"), "", "", "", "", e.MasterDataSet["txtBJDID"].Trim());
				foreach(string strKey in dicFKQX.Keys)
				{
					e.ResultPairs.Add("TZYZ_" + strKey, dicFKQX[strKey].ToString());
				}
			}
			if(e.MasterDataSet.ContainsKey("SalesUnitComboBox"))
			{
				string strSYDWID = e.MasterDataSet["SalesUnitComboBox"].Trim();
				Dictionary<string,double> dicSYDW = XLBJDUtils.GetBudgetAmountsTypeB(e.MasterDataSet["CategoryCombo"].Trim(), strSYDWID, base.GetOption(100860000, "BJU003"), base.GetOption(100860000, "BJU003"), "", "", "", "", e.MasterDataSet["txtBJDID"].Trim());
				foreach(string strKey in dicSYDW.Keys)
				{
					e.ResultPairs.Add("TZYZ_" + strKey, dicSYDW[strKey].ToString());
				}
			}
			// Split returns the whole string when it has no '|', so an ID without a separator is
			// used as is.
			Dictionary<string,double> dicYS = XLBJDUtils.GetBJDYZZD(e.MasterDataSet["CategoryCombo"].Trim(), strYSID.Split(new char[]{'|'})[0].Trim(), base.GetOption(100860000, "BJU003"), base.GetOption(100860000, "BJU003"), "", "", "", "", e.MasterDataSet["txtBJDID"].Trim());
			foreach(string strKey in dicYS.Keys)
			{
				e.ResultPairs.Add("TZYZ_" + strKey, dicYS[strKey].ToString());
			}
		}

		/// <summary>
		/// Handles a copied row. It reloads coefficients and the grid exactly as a new row does,
		/// but does not recompute unit, quantity, package or factor values.
		/// </summary>
		protected void grdXLBJDMX_CopyRecord(object sender, CopyRecordEventArgs e)
		{
			//报价分类获得
			PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(e.MasterDataSet["CategoryCombo"].Trim());
			String strHidJSLMList = XLBJDUtils.GetHidJSLMList(e.MasterDataSet["CategoryCombo"].Trim(),IsXjyFlag.Value.Equals("Y"),IsSjyFlag.Value.Equals("Y"),IsHjyFlag.Value.Equals("Y"));
			if(e.MasterDataSet["BjdFactorBox"].Trim().Equals(""))
			{
				Dictionary<String,String> dicOUT = XLBJDUtils.GetBJDYZ(e.MasterDataSet["CategoryCombo"].Trim());
				e.MasterDataSet["BjdFactorBox"] = dicOUT["BJDYZ"];
				e.MasterDataSet["txtTJYSList"] = dicOUT["TJYSList"];
				e.MasterDataSet["txtYZWPIDList"] = dicOUT["YZWPIDList"];
				e.MasterDataSet["txtReadOnlyYZ"] = dicOUT["ReadOnlyYZ"];
				e.MasterDataSet["txtZDWPIDList"] = dicOUT["ZDWPIDList"];
				e.MasterDataSet["ApprovalFactorIdBox"] = dicOUT["PFYZ"];
				e.MasterDataSet["BzApprovalFactorIdBox"] = dicOUT["BZPFYZ"];
				e.MasterDataSet["BomFactorBox"] = dicOUT["BTYZ"];
				e.MasterDataSet["SalesAmountBox"] = dicOUT["XSJEYZ"];
				e.MasterDataSet["AdjustPriceBox"] = tBJFLXX.InvestPriceBookQuote;
				e.MasterDataSet["AdjustBjdPathBox"] = tBJFLXX.InvestQuoteAcquirePath;
			}
			
			//初始化弹出物品表格
			InitGrid(e.MasterDataSet["CategoryCombo"].Trim(), SalesDecimalPlaces, e.MasterDataSet["BjdFactorBox"].Trim(),e.MasterDataSet["txtYZWPIDList"].Trim(),e.MasterDataSet["AdjustPriceBox"].Trim(),e.MasterDataSet["AdjustBjdPathBox"].Trim(),
			         e.MasterDataSet["txtReadOnlyYZ"].Trim(),e.MasterDataSet["txtZDWPIDList"].Trim(),e.MasterDataSet["ApprovalFactorIdBox"].Trim(),strHidJSLMList);
			// The sequence columns XH, OLD_XH and XSSX are set to "0", and XLXSBJDMX_BJCPSD is set
			// to "N", replacing the copied values.
			e.ResultPairs.Add("XLXSBJDMX_XH", "0");
			e.ResultPairs.Add("OLD_XLXSBJDMX_XH", "0");
			e.ResultPairs.Add("XLXSBJDMX_XSSX", "0");
			e.ResultPairs.Add("XLXSBJDMX_BJCPSD", "N");
            // The maintainer name, ID and time are the current user and now, not the source row's.
            e.ResultPairs.Add("XLXSBJDMX_WHR", CurSession.UserName.Trim());
            e.ResultPairs.Add("XLXSBJDMX_WHRID", CurSession.UserId.Trim());
            e.ResultPairs.Add("XLXSBJDMX_WHSJ", DateTime.Now.ToString().Trim());
		}
	}

}
