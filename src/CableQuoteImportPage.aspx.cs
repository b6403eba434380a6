/*
 * Imports an Excel sheet of quote detail rows into table XLXSBJDMX for the quote identified by the
 * BJDID page parameter, then recalculates that quote. Page_Load hides the master card's toolbar
 * and sets the upload filter according to process bitness. btnQD_Click opens one transaction and
 * reads the file, choosing the reader by that same bitness. It then checks the header layout with
 * ExcelColumnValid and writes each row through UpdateJGBBJ. On success it commits, refreshes the
 * owner window and closes itself; any exception rolls everything back and shows the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPROAS;
using Newtonsoft.Json;
using BraraRia.N_PUBLIC;
namespace BraraRia.SalesQuote
{
	public class CableQuoteImportPage : BraraRia.N_MODEL.Page.SingleCardBase
	{
		protected System.Web.UI.WebControls.Table ImportTable;
		protected BraraRia.N_CONTROL.gtToolButton ImportButton;
		protected BraraRia.N_CONTROL.gtToolButton CancelButton;
		protected BraraRia.N_CONTROL.gtLabel FileLabel;
		protected BraraRia.N_CONTROL.gtAsyncFileUpload fupdPost;
		protected System.Web.UI.WebControls.Label lblTitle;
		protected System.Web.UI.WebControls.HiddenField txtBJDID;

		public BraraRia.N_MODEL.Page.MasterSingleCard Master
		{
			get{return (BraraRia.N_MODEL.Page.MasterSingleCard)this.Page.Master;}
		}
		DetailRecord entity=new DetailRecord();

		protected void Page_Load(object sender, EventArgs e)
		{
			// These base-class values are assigned before InitPage, which is called last so it
			// sees them set.
			UMID = 100860174;
			UMName = "线缆销售报价单";
			CurMaster = this.Master;
			CurEntity = entity;

			PageHeight = 180;
			PageWidth = 420;

			// All nine toolbar buttons are turned off, so the dialog acts through its own confirm
			// and cancel handlers.
			Master.EnableAttachBtn = false;
			Master.EnableCancelBtn = false;
			Master.EnableCopyBtn = false;
			Master.EnableDeleteBtn = false;
			Master.EnableEditBtn = false;
			Master.EnableInsertBtn = false;
			Master.EnablePrintBtn = false;
			Master.EnableRefreshBtn = false;
			Master.EnableSaveBtn = false;
			
			fupdPost.FileSaveType = gtAsyncFileUpload.DFileSaveType.客户端;

			// 32-bit processes accept only XLS and others also XLSX; btnQD_Click repeats this
			// bitness check to pick the matching reader.
			if(AppRuntime.BitType == AppBitType.T32)
				fupdPost.Filter = "XLS";
			else
				fupdPost.Filter = "XLS,XLSX";
			
			this.InitPage();
			
		}
		protected void btnQD_Click(object sender, EventArgs e)
		{
			// An empty FilePath means no file was chosen, and the handler returns before touching
			// the database.
			if(fupdPost.FilePath.Equals(""))
			{
				ShowMessage("请选择需要导入的文件！");
				return;
			}
			TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
			SqlBuilder SQL=new SqlBuilder(dberp);
			try
			{
				lblTitle.Text="正在导入数据，请稍后...";
				// The transaction opens before the file is read, so a read failure, a header
				// mismatch or a failed update all end in the rollback below.
				dberp.BeginTrans();
				DataSet ds = new DataSet();

				if (AppRuntime.BitType == AppBitType.T32)
					ds = XLBJDUtils.ReadFromExcelFile(fupdPost.FilePath, 0, "");
				else
					ReadWJ(fupdPost.FilePath, ref ds);

				// The header check runs before any update, so a file with the wrong layout changes
				// nothing.
				ExcelColumnValid(ds);
				UpdateJGBBJ(dberp, SQL, ds);

				dberp.CommitTrans();

				ShowMessage("已完成更新！");
				// After the commit, the script clicks the owner button whose ID comes in page
				// parameter btnRefreshCID, then closes this dialog; Execute emits the queued
				// script.
				DialogOperationScript js = new DialogOperationScript(this);
				js.ClickOwnerButton(PageParam.GetRTrimString("btnRefreshCID"));
				js.CloseSelf();
				js.Execute();
			}
			catch(Exception ex)
			{
				// The rollback discards rows already updated, and the shown text is the message
				// built in ExcelColumnValid, ReadWJ or the failing call.
				lblTitle.Text="";
				dberp.RollbackTrans();
				ShowMessage(ex.Message);
			}
		}
		protected void btnQX_Click(object sender, EventArgs e)
		{
			 this.CloseWindow();
		}

		
		/// <summary>
		/// 更新结果表（批量调价）
		/// </summary>
		private void UpdateJGBBJ(TDatabase dberp, SqlBuilder SQL,DataSet ds)
		{
			string BJDID = PageParam.GetRTrimString("BJDID");  //报价单ID
			string BJFLID = PageParam.GetRTrimString("BJFLID");
			string XH = "";
			string GG = "";
			string DYDJ = "";
			string JLDW = "";
			string SYS = "";
			string BJCD = "";
			string FF = "";
			string CL = "";
			string BJ = "";
			string BZ1 = "";
			string BJXH = "";
			double cl = 0;      //报价单明细序号
			// Option BJU002 gives a digit count: 5 when empty, clamped to 0..8, so "12" becomes 8
			// and "-1" becomes 0; the two price updates further down still receive the raw option
			// string.
			int BJYJYBBJWS = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
			if (BJYJYBBJWS < 0)
				BJYJYBBJWS = 0;
			if (BJYJYBBJWS > 8)
				BJYJYBBJWS = 8;
			PricingCategoryInfo BJFL = XLBJDUtils.GetBJFLXX(BJFLID);//报价分类信息
            string CPBJMRXSWS = BJFL.ProductQuoteDecimals; //产品报价默认小数位数
			string BJJCLLX = BJFL.QuoteBaseMaterialType;
			string LJJCLLX = BJFL.AccessoryMaterialType;
			DateTime ServerTime = MISproUtils.GetServerTime();
			// Each row is matched by quote ID and its 序号 cell parsed as a number (0 when
			// unparsable); a row that matches no detail line updates nothing.
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
			{
                XH = ds.Tables[0].Rows[i]["型号"].ToString().Trim();
                GG = ds.Tables[0].Rows[i]["规格"].ToString().Trim();
                // The standard and colour cells keep only the text before the first '|'.
                SYS = ds.Tables[0].Rows[i]["标准"].ToString().Trim().Split('|')[0];
                DYDJ = ds.Tables[0].Rows[i]["电压等级"].ToString().Trim();
                JLDW = ds.Tables[0].Rows[i]["计量单位"].ToString().Trim();
                BJCD = ds.Tables[0].Rows[i]["颜色"].ToString().Trim().Split('|')[0];
                FF = ds.Tables[0].Rows[i]["报价数量"].ToString().Trim();
                CL = ds.Tables[0].Rows[i]["料价"].ToString().Trim();
                BJ = ds.Tables[0].Rows[i]["表价"].ToString().Trim();
                BZ1 = ds.Tables[0].Rows[i]["备注"].ToString().Trim();
				cl = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["序号"].ToString().Trim(), 0);
				SQL.Clear();
                // Both material cost columns take the 料价 value, and the 备注 cell is appended to the
                // existing remark with || instead of replacing it.
                SQL.Add("update XLXSBJDMX set XLXSBJDMX_CLCB =:pCLCB,XLXSBJDMX_BJDHQCLCB =:pCLCB,XLXSBJDMX_JGBBJ =:pJGBBJ, XLXSBJDMX_JGBBJTZ = 'Y', XLXSBJDMX_JGBBJGXSJ = :pJGBBJGXSJ,XLXSBJDMX_BZ = XLXSBJDMX_BZ||:pBZ,XLXSBJDMX_BJLY='SSJGBBJ' ");
				SQL.Add(",XLXSBJDMX_WHR=:pWHR,XLXSBJDMX_WHRID=:pWHRID,XLXSBJDMX_WHSJ=:tWHSJCondition ");
				SQL.Add("where 1=1 ");
				SQL.Add(" and XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID ");
				SQL.Add(" and XLXSBJDMX_XH=:pXH");
				SQL.ParamByName("XLXSBJDMX_BJDID").Value = BJDID;
				SQL.ParamByName("pXH").Value = cl;   //报价单明细序号
				SQL.ParamByName("pCLCB").Value = CMISproConvert.StrToFloat(CL);
				SQL.ParamByName("pJGBBJ").Value = CMISproConvert.StrToFloat(BJ);
				// This timestamp is read from the server per row, while the maintenance time uses
				// the single ServerTime read before the loop.
				SQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
				SQL.ParamByName("pBZ").Value = BZ1;
				SQL.ParamByName("pWHR").Value = tSession.UserName;
				SQL.ParamByName("pWHRID").Value = tSession.UserId;
				SQL.ParamByName("tWHSJCondition").Value = ServerTime;
				dberp.ExecSQL(SQL);
				// The sequence texts are collected comma-separated: rows 3 and 7 give ",3,7",
				// which the trims turn into "3,7".
				BJXH += "," + ds.Tables[0].Rows[i]["序号"].ToString().Trim();
			}
			BJXH = BJXH.TrimStart(',');
			BJXH = BJXH.TrimEnd(',');
			// The recalculation runs only when the sheet had rows with sequence text; an empty
			// sheet leaves the quote as it was.
			if (!BJXH.Equals(""))
			{
				// The listed detail rows are recalculated with the clamped digits and the
				// category's material types, then the auto-quote prices and JSJGS are refreshed,
				// and finally the XLXSBJD header is updated with category fees and the YSJDID and
				// GYSID parameters.
				XLBJDUtils.UpdateBJDMX(dberp, SQL, BJFLID, BJDID, BJYJYBBJWS, BJJCLLX, LJJCLLX, CPBJMRXSWS, BJXH, 0, false, false, false, "", ServerTime);
				//Update 最大线径
				XLBJDUtils.UpdateAutoQuotePrices(BJDID, BJFLID, GetOption(100860000, "BJU002"));
				XLBJDUtils.UpdateJSJGS(BJDID, BJFLID, GetOption(100860000, "BJU002"));

				XLBJDUtils.UpdateXLXSBJD(dberp, SQL, BJDID, BJJCLLX, LJJCLLX, BJFL.MinSubMaterialType, BJFL.ProcessingFee, PageParam.GetRTrimString("YSJDID"),
					PageParam.GetRTrimString("GYSID"), BJFL.OutsourcedItemId, BJFL.QuoteShippingFee);
			}

		}
		/// <summary>
		/// 检测Excel表栏目名
		/// </summary>
		private void ExcelColumnValid(DataSet ds)
		{
			// The first 13 columns must match these names in order after trimming, and extra
			// columns are not checked; a sheet with fewer columns fails at Columns[i], and the
			// catch rethrows every error as a plain Exception with the same message.
			Dictionary<string, string> columns = new Dictionary<string, string>();
			columns.Add("0", "显示顺序");
			columns.Add("1", "序号");
			columns.Add("2", "型号");
			columns.Add("3", "规格");
			columns.Add("4", "标准");
			columns.Add("5", "电压等级");
			columns.Add("6", "计量单位");
			columns.Add("7", "颜色");
			columns.Add("8", "报价产品");
			columns.Add("9", "报价数量");
			columns.Add("10", "料价");
			columns.Add("11", "表价");
			columns.Add("12", "备注");
			for (int i = 0; i < columns.Count; i++)
			{
				try
				{
					if (!ds.Tables[0].Columns[i].ColumnName.Trim().Equals(columns[i.ToString()].Trim()))
					{
						throw new Exception("栏目[" + ds.Tables[0].Columns[i].ColumnName + "]与导入文件要求的栏目格式不一致！");
					}
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message);
				}
			}
		}
		/// <summary>
		/// TExcelData reports failure through sErrorText, and non-blank text becomes an exception
		/// so the caller rolls back; the result replaces the caller's DataSet through ref.
		/// </summary>
		private void ReadWJ(string sPath, ref DataSet aDataExcel)
		{
			string sErrorText = "";
			aDataExcel = TExcelData.ReadExcel(sPath.Trim(), "", "", false, ref sErrorText);
			if (!sErrorText.Trim().Equals(""))
				throw new Exception("文件读取失败！具体原因：" + sErrorText);
		}
	}
}
