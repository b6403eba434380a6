/*
 * Lists wire and cable price-check sheets in a grid filtered by a query entity, and imports the
 * selected sheet's detail lines into the quote named by the BJDID page parameter. Page_Load
 * connects the grid, entities and query page to the SingleGridBase framework, seeds default
 * filters on first load and runs the first query. Each requery (standard query, paging, after
 * delete) rebuilds the SQL with GetQuerySQL, which also adds its bind values to entity.Param.
 * btnDR_Click runs in one database transaction: it copies the customer, project and remark keys
 * onto the quote, inserts one quote line plus one twenty-value row per sheet line, runs the quote
 * helpers, flags the sheet as imported and commits. The detail button and a row double-click open
 * the sheet's detail list in a dialog, which is given a hidden field and an auto-close button to
 * ask this page to close.
 */
namespace BraraRia.SalesQuote {
	using System;
	using System.Text;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using BraraRia.N_MODEL.Page;
	using BraraRia.N_MISPRO;
	using BraraRia.N_MISPRO.ComponentSSO;
	using BraraRia.N_MISPRO.Data;
	using BraraRia.N_MISPRO.Utility;
	using BraraRia.N_CONTROL;

	/// <summary>
	/// Grid page whose selected row feeds both the import and the detail dialog; Master is
	/// re-declared at the end as MasterSingleGrid so its button switches can be set.
	/// </summary>
	public class WXXLCJDList : SingleGridBase
	{
		protected Table AddTable;
		protected gtToolButton btnCKMX;
		/// <summary>
		/// Import button; it is hidden on first load when there is no BJDID page parameter, because
		/// the import writes into that quote.
		/// </summary>
		protected gtToolButton btnDR;
		/// <summary>
		/// Its client ID is handed to the detail dialog; its click handler closes this window only
		/// when txtOpen holds CLOSE.
		/// </summary>
		protected gtButton btnAutoClose;
		protected gtGridView grdWXXLCJD;
		/// <summary>
		/// Hidden field whose client ID is passed to the detail dialog; btnAutoClose_Click reads
		/// its value.
		/// </summary>
		protected HiddenField txtOpen;

		/// <summary>
		/// Carries the grid SQL and its bind parameters; GetQuerySQL adds to its Param collection
		/// and the query handlers bind the grid from it.
		/// </summary>
		private WireCostHeader entity = new WireCostHeader();
		/// <summary>
		/// Holds the filter values ZT, CJBH, CJRQS, CJRQZ, GH, SSQY, CJHY and DRBZ that GetQuerySQL
		/// reads through CurQueryEntity.
		/// </summary>
		private WXXLCJD_M queryentity = new WXXLCJD_M();
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			UMID = 100860174;
			UMName = "线缆销售价格表查价单";
			
			CurMaster = base.Master;
			ModuleGV = this.grdWXXLCJD;
			CurEntity = this.entity;
			CurQueryEntity = this.queryentity;
			
			sQueryURLTarget = "WXXLCJDQuery.aspx";
			PageHeight = 600;
			PageWidth = 750;
			
			// Keys kept for each grid row; btnDR_Click and the dialog handlers read CJBH, KHMC,
			// XMMC and BZ from the selected row's DataKeys, so dropping one breaks those reads.
			DataKeyNames = new string[]{"WXXLCJD_CJBH","WXXLCJD_KHMC","WXXLCJD_XMMC","WXXLCJD_BZ"};
            // New, copy, delete, edit, view and attach are switched off; the page only lists,
            // imports and opens details.
            Master.EnableAttachBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableNewBtn = false;
            Master.EnableViewBtn = false;
            
            if(!IsPostBack)
            {
				// First-load default filter: the first day of the current month through today,
				// with status Z.
				CurQueryEntity.FieldByName("CJRQS").Value = new DateTime(DateTime.Now.Year,DateTime.Now.Month,1).ToShortDateString();
				CurQueryEntity.FieldByName("CJRQZ").Value = DateTime.Now.ToShortDateString();
				CurQueryEntity.FieldByName("ZT").Value = "Z";
			}
			
			// Runs on every request, after the defaults above are seeded, so the entity is set up
			// with them before InitPage.
			InitEntityByCondition();
			InitPage();

            if (!IsPostBack)
            {
                // Without a BJDID the import has no quote to write to, so the import button is
                // hidden.
                if (PageParam.GetRTrimString("BJDID").Equals("")) btnDR.Visible = false;
                // Runs the first query directly, with null sender and arguments.
                Master_OnStandardQuery(null, null);
            }
		}

		/// <summary>
		/// The grid SQL is set before the base query handler runs; the grid is then bound from
		/// entity with the session.
		/// </summary>
		protected override void Master_OnStandardQuery(object sender, System.EventArgs e)
		{
			InitEntityByCondition();
			entity.EntityTable.QuerySelSql = GetQuerySQL();
			
			base.Master_OnStandardQuery(sender,e);
			
			entity.GridDataBind(grdWXXLCJD, tSession);
		}
		
		/// <summary>
		/// Rebuilds the SQL so the new page uses the same filters, and clears the selection because
		/// the old index would point at a row on the new page.
		/// </summary>
		protected override void moduleGV_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
		{
			InitEntityByCondition();
			entity.EntityTable.QuerySelSql = GetQuerySQL();
			
			grdWXXLCJD.SelectedIndex = -1;
			
			base.moduleGV_PageIndexChanging(sender,e);
		}
		
		protected override bool Master_BeforeDeleteAction(object sender, EventArgs e)
		{
			return base.Master_BeforeDeleteAction(sender,e);
		}
		
		protected override bool Master_AfterDeleteAction(object sender, EventArgs e)
		{
			// Requeries and rebinds only when the base delete step succeeds; the selection is
			// cleared because the deleted row's index no longer matches a row.
			if(!base.Master_AfterDeleteAction(sender,e))
			{
				return false;
			}
			
			InitEntityByCondition();
			entity.EntityTable.QuerySelSql = GetQuerySQL();
			entity.GridDataBind(grdWXXLCJD, tSession);
			
			grdWXXLCJD.SelectedIndex = -1;
			
			return true;
		}
		
		protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			base.moduleGV_RowDataBound(sender,e);
		}
		
		/// <summary>
		/// Builds the list SQL from the query entity, adding one bind value to entity.Param for
		/// each placeholder it appends; blank filters add nothing.
		/// </summary>
		private string GetQuerySQL()
		{
            //通过填制人工号、或者查价合约编号，查询条件为查价合约中的“所属区域”
            StringBuilder sbsql = new StringBuilder();

            sbsql.AppendLine("select WXXLCJD_CJBH ");
            // Coded columns are shown as code|name when the joined name exists and as a single
            // space otherwise; a person missing from the left join gives a null name, which ISNULL
            // turns into the blank branch.
            sbsql.AppendLine(",CASE ISNULL(RSRYJBXX_RYMC,' ') WHEN ' ' THEN ' ' ELSE rtrim(WXXLCJD_GH) || '|' || RSRYJBXX_RYMC END AS WXXLCJD_GH");
            sbsql.AppendLine(",CASE ISNULL(WXXLCJD_WXHYBH,' ') WHEN ' ' THEN ' ' ELSE rtrim(WXXLCJD_WXHYBH) || '|' || WXHYGL_HYXM END AS WXXLCJD_CJHY");
            sbsql.AppendLine(",WXXLCJD_WXCJSJ");
            sbsql.AppendLine(",CASE ISNULL(WXXLCJD_JGBID,' ') WHEN ' ' THEN ' ' ELSE rtrim(WXXLCJD_JGBID) || '|' || XLXSJGB_JGBMC END AS WXXLCJD_JGB");
            sbsql.AppendLine(",CASE ISNULL(WXXLCJD_ZT,' ') WHEN 'I' THEN '进行' when 'Z' then '完成'  ELSE  WXXLCJD_ZT end as WXXLCJD_ZT ");
            sbsql.AppendLine(",ISNULL(WXXLCJD_HSBZ,'N') AS WXXLCJD_HSBZ ");
            sbsql.AppendLine(",WXXLCJD_CJZJE,MXSL,WXXLCJD_KHMC,WXXLCJD_XMMC,WXXLCJD_BZ,WXXLCJD_WHR,WXXLCJD_WHRID,WXXLCJD_WHSJ ");
            // Unset import flags and hash flags read as N.
            sbsql.AppendLine("  ,isnull(WXXLCJD_YDRBJD,'N') as WXXLCJD_YDRBJD,WXHYGL_SSQY ");

            sbsql.AppendLine("  from WXXLCJD ");
            sbsql.AppendLine("  left join XLXSJGB on XLXSJGB_JGBID = WXXLCJD_JGBID ");
            sbsql.AppendLine("  left join RSRYJBXX on RSRYJBXX_GH = WXXLCJD_GH ");
            sbsql.AppendLine("  left join ( ");
            // The contract table is grouped to one row per contract number, so the join cannot
            // repeat a sheet; name and region are taken with min and max.
            sbsql.AppendLine("  SELECT WXHYGL_WXHYBH,min(WXHYGL_HYXM) AS WXHYGL_HYXM ,max(WXHYGL_SSQY) AS WXHYGL_SSQY FROM WXHYGL WHERE 1=1 GROUP BY WXHYGL_WXHYBH ) WXHY ON WXHYGL_WXHYBH = WXXLCJD_WXHYBH ");
            sbsql.AppendLine("  left join ( ");
            // MXSL counts each sheet's detail lines; a sheet with none gets null from the left
            // join.
            sbsql.AppendLine("  SELECT WXXLCJDMX_CJBH,count(WXXLCJDMX_XH) as MXSL FROM WXXLCJDMX WHERE 1=1 GROUP BY WXXLCJDMX_CJBH ) CJDMX ON WXXLCJDMX_CJBH = WXXLCJD_CJBH ");
           
            // where 1=1 lets each filter below begin with and.
            sbsql.AppendLine(" where 1=1 ");
            
            //状态
            if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("ZT").Value.Trim()))
            {
                // The marker value 空 selects sheets whose status is null or blank; any other value
                // is matched exactly.
                if (CurQueryEntity.FieldByName("ZT").Value.Trim().Equals("空"))
                {
                    sbsql.AppendLine(" and isnull(WXXLCJD_ZT,' ') = ' ' ");
                }
                else
                {
                    sbsql.AppendLine(" and WXXLCJD_ZT = :pZT ");
                    entity.Param.Add("pZT",CurQueryEntity.FieldByName("ZT").Value.ToString().Trim());
                }
            }

            //查价编号
            if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("CJBH").Value.Trim()))
            {
				// Substring match: the value is wrapped in % on both sides.
				sbsql.AppendLine(" and WXXLCJD_CJBH LIKE :pCJBH ");
				entity.Param.Add("pCJBH",'%' + CurQueryEntity.FieldByName("CJBH").Value.ToString().Trim() + '%');
			}
            
            //查价日期
			if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("CJRQS").Value.Trim()))
            {
				sbsql.AppendLine(" and WXXLCJD_WXCJSJ >= CONVERT(DATETIME,:pCJRQS) ");
				entity.Param.Add("pCJRQS",CurQueryEntity.FieldByName("CJRQS").Value.ToString().Trim());
			}
			if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("CJRQZ").Value.Trim()))
            {
				// One day is added and the bound is exclusive, so the whole end day is kept: an
				// end date of day D becomes earlier than midnight of D+1.
				sbsql.AppendLine(" and WXXLCJD_WXCJSJ < CONVERT(DATETIME,:pCJRQZ) ");
				entity.Param.Add("pCJRQZ",CMISproConvert.StrToDateTime( CurQueryEntity.FieldByName("CJRQZ").Value.ToString().Trim()).AddDays(1));
			}
            //人员工号
			if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("GH").Value.Trim()))
            {
				// Matches sheets filled in by that employee, or sheets on the contract bound to
				// that employee's mobile number; pCXGH is bound once and used in both places.
				sbsql.AppendLine(" and ((WXXLCJD_GH = :pCXGH) or (WXXLCJD_WXHYBH = (select WXHYGL_WXHYBH  from WXHYGL WHERE WXHYGL_BDSJHM=(select RSRYJBXX_MOBILE from RSRYJBXX where RSRYJBXX_GH = :pCXGH)))) ");
				entity.Param.Add("pCXGH",CurQueryEntity.FieldByName("GH").Value.ToString().Trim());
			}
            //所属区域
			if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("SSQY").Value.Trim()))
            {
				// Region comes from the grouped contract join, so sheets without a contract never
				// match.
				sbsql.AppendLine(" and WXHYGL_SSQY = :pSSQY ");
				entity.Param.Add("pSSQY",CurQueryEntity.FieldByName("SSQY").Value.ToString().Trim());
			}
            //查价合约
			if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("CJHY").Value.Trim()))
            {
				sbsql.AppendLine(" and WXXLCJD_WXHYBH = :pCJHY ");
				entity.Param.Add("pCJHY",CurQueryEntity.FieldByName("CJHY").Value.ToString().Trim());
			}

            //独立报价单
            if(!string.IsNullOrEmpty(CurQueryEntity.FieldByName("DRBZ").Value.Trim()))
            {
                // Y keeps imported sheets; any other non-blank value keeps sheets whose flag is N
                // or unset.
                if (CurQueryEntity.FieldByName("DRBZ").Value.Trim().Equals("Y"))
                {
                    sbsql.AppendLine(" and WXXLCJD_YDRBJD = 'Y' ");
                }
                else
                {
                    sbsql.AppendLine(" and isnull(WXXLCJD_YDRBJD,'N') = 'N' ");
                }
            }
			// When option BJU021 is Y, the list is limited in the same way as the employee filter,
			// using the signed-in user's ID.
			if(GetOption(100860099,"BJU021").Equals("Y"))
			{
				sbsql.AppendLine(" and ((WXXLCJD_GH = :pGH) or (WXXLCJD_WXHYBH = (select WXHYGL_WXHYBH  from WXHYGL WHERE WXHYGL_BDSJHM=(select RSRYJBXX_MOBILE from RSRYJBXX where RSRYJBXX_GH = :pGH)))) ");
				entity.Param.Add("pGH",tSession.UserId);
			}
			
			sbsql.AppendLine(" order by WXXLCJD_CJBH desc");
			
			return sbsql.ToString();
		}
				
		/// <summary>
		/// Imports the selected sheet into the quote given by the BJDID page parameter.
		/// </summary>
		protected void btnDR_Click(object sender, System.EventArgs e)
		{
			TDatabase tDB = TContextDatabases.GetDatabase("DBERP");
			SqlBuilder tsql = new SqlBuilder(tDB);
			
			// Checked before the transaction starts, so returning here leaves no transaction open.
			if(grdWXXLCJD.SelectedIndex < 0)
			{   
				ShowMessage("请选择处理记录！");
				return;
			}
			
			// All statements from here until the commit or rollback share this transaction.
			tDB.BeginTrans();
			// 客户名称和项目名称修改
            if (!grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_KHMC"].ToString().Equals("")&&
	            !grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_XMMC"].ToString().Trim().Equals(""))
            {
				// These header updates run inside the import's transaction, so they are kept
				// only when the sheet's lines are imported and committed.
				tsql.Clear();
				// Both names must be non-empty; the project name is trimmed before that check and
				// the customer name is not.
				tsql.Add(" UPDATE XLXSBJD SET ");
				tsql.Add(" XLXSBJD_KH = :XLXSBJD_KH,");
				tsql.Add(" XLXSBJD_XMMC = :XLXSBJD_XMMC");
				tsql.Add(" WHERE 1=1 AND XLXSBJD_BJDID = :pBJDID ");
				
				tsql.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
				tsql.ParamByName("XLXSBJD_KH").Value = grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_KHMC"].ToString().Trim();
				tsql.ParamByName("XLXSBJD_XMMC").Value = grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_XMMC"].ToString().Trim();
				tDB.ExecSQL(tsql);
				
	            // The remark goes to the quote's extension field KZZF01 only when present, and
	            // only when the name check above passed.
	            if (!grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_BZ"].ToString().Equals(""))
	            {
					tsql.Clear();
					tsql.Add(" UPDATE XLXSBJKZXX SET ");
					tsql.Add(" XLXSBJKZXX_KZZF01 = :XLXSBJKZXX_KZZF01");
					tsql.Add(" WHERE 1=1 AND XLXSBJKZXX_BJDID = :pBJDID ");
					
					tsql.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
					tsql.ParamByName("XLXSBJKZXX_KZZF01").Value = grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_BZ"].ToString().Trim();
					tDB.ExecSQL(tsql);
	            }
            }
			
			// 插入变更明细的数据
			string CLGZ = "";
			
			{
				// Reads each detail line with its twenty YZZ values; the left join leaves those
				// values empty for lines without a matching row.
				tsql.Clear();
				tsql.Add(" SELECT WXXLCJDMX_XLXHID,WXXLCJDMX_XLGGID,WXXLCJDMX_DYDJID,WXXLCJDMX_XLBZID,WXXLCJDMX_CJSL,WXXLCJDMX_JLDW ");
                tsql.Add("  ,XLXSCJDYZZ0_YZZ01,XLXSCJDYZZ0_YZZ02,XLXSCJDYZZ0_YZZ03,XLXSCJDYZZ0_YZZ04,XLXSCJDYZZ0_YZZ05 ");
                tsql.Add("  ,XLXSCJDYZZ0_YZZ06,XLXSCJDYZZ0_YZZ07,XLXSCJDYZZ0_YZZ08,XLXSCJDYZZ0_YZZ09,XLXSCJDYZZ0_YZZ10 ");
                tsql.Add("  ,XLXSCJDYZZ0_YZZ11,XLXSCJDYZZ0_YZZ12,XLXSCJDYZZ0_YZZ13,XLXSCJDYZZ0_YZZ14,XLXSCJDYZZ0_YZZ15 ");
                tsql.Add("  ,XLXSCJDYZZ0_YZZ16,XLXSCJDYZZ0_YZZ17,XLXSCJDYZZ0_YZZ18,XLXSCJDYZZ0_YZZ19,XLXSCJDYZZ0_YZZ20 ");
                tsql.Add(" FROM WXXLCJDMX   ");
                tsql.Add(" left join XLXSCJDYZZ0 on XLXSCJDYZZ0_CJBH = WXXLCJDMX_CJBH and XLXSCJDYZZ0_XH=WXXLCJDMX_XH   ");
				tsql.Add(" WHERE 1=1 AND WXXLCJDMX_CJBH = :pCJBH ");
				
				tsql.ParamByName("pCJBH").Value = grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_CJBH"].ToString().Trim();
				 	
				DataSet TDS = tDB.OpenDataSet(tsql);
				
				// A sheet with no detail lines imports nothing and rolls the header updates
				// back.
				if(TDS.Tables[0].Rows.Count > 0)
				{
                    // From here on, an exception rolls the transaction back and shows its message.
                    try
                    {
                        string BJDID = PageParam.GetRTrimString("BJDID");
						// XH continues from the value GetMaxXH returns for this quote, so new
						// lines are numbered after it; the BJDID has its single quotes doubled
						// because it is embedded in the condition text.
						int XH = CMISproDataBase.GetMaxXH("DBERP","XLXSBJDMX","XLXSBJDMX_XH","XLXSBJDMX_BJDID='" + PageParam.GetRTrimString("BJDID").Replace("'", "''") + "'");
						// XSSX is read once and every imported line gets that same value.
						int XSSX = CMISproDataBase.GetMaxXH("DBERP","XLXSBJDMX","XLXSBJDMX_XSSX","XLXSBJDMX_BJDID = '" + PageParam.GetRTrimString("BJDID").Replace("'", "''") + "'");
						string XLXHID = "";
						string XLGGID = "";
						string XLBZID = "";
						string DYDJID = "";
						string JLDW = "";
						string BJCP = "";
						SqlBuilder tsqlBJDMX = new SqlBuilder(tDB);
						int MaxXH = 0;
                        // Unit used for lines that have none.
                        string MRJLDW = GetOption(100860000,"BJU003");
						
                        for(int i=0;i<TDS.Tables[0].Rows.Count;i++)
                        {
							XLXHID = TDS.Tables[0].Rows[i]["WXXLCJDMX_XLXHID"].ToString().Trim();
							XLGGID = TDS.Tables[0].Rows[i]["WXXLCJDMX_XLGGID"].ToString().Trim();
							JLDW = TDS.Tables[0].Rows[i]["WXXLCJDMX_JLDW"].ToString().Trim();
							
                            if (JLDW.Equals("")) { JLDW = MRJLDW; }
                            
							// A blank model or spec becomes /, and that value also feeds
							// GetDefaultYSID and GroupBJCPXX.
							if(XLXHID.Equals("")) XLXHID = "/";
							if(XLGGID.Equals("")) XLGGID = "/";
														
							tsqlBJDMX.Clear();
							tsqlBJDMX.Add(" insert into XLXSBJDMX( ");
							tsqlBJDMX.Add("      XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID,XLXSBJDMX_XDXLXHID,XLXSBJDMX_XDXLBZID, ");
							tsqlBJDMX.Add("      XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_BJCPSD,XLXSBJDMX_WGCPBZ, ");
							tsqlBJDMX.Add("      XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_YXJG,XLXSBJDMX_YZ,XLXSBJDMX_YSCP,XLXSBJDMX_BJSDBZ, ");
							tsqlBJDMX.Add("      XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB, XLXSBJDMX_JGBBJ,XLXSBJDMX_DZSC,XLXSBJDMX_WHR,XLXSBJDMX_WHRID,XLXSBJDMX_WHSJ,");
							tsqlBJDMX.Add("      XLXSBJDMX_BJJE,XLXSBJDMX_TZQBJJE,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_CLZL,");
							tsqlBJDMX.Add("      XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_WBBJDID,XLXSBJDMX_DRHH,XLXSBJDMX_WLID,XLXSBJDMX_BZ,XLXSBJDMX_CJDID) ");
							tsqlBJDMX.Add(" values(");
							tsqlBJDMX.Add("      :XLXSBJDMX_BJDID, :XLXSBJDMX_XH, :XLXSBJDMX_XSSX, :XLXSBJDMX_XLXHID, :XLXSBJDMX_XLGGID,:XLXSBJDMX_XDXLXHID,:XLXSBJDMX_XDXLBZID, ");
							tsqlBJDMX.Add("      :XLXSBJDMX_XLBZID, isnull(:XLXSBJDMX_DYDJID,' '), :XLXSBJDMX_XLYSID, :XLXSBJDMX_BJCP, :XLXSBJDMX_BJCPSD,:XLXSBJDMX_WGCPBZ, ");
							tsqlBJDMX.Add("      :XLXSBJDMX_JLDW, :XLXSBJDMX_BJSL, :XLXSBJDMX_TZQCPBJ,:XLXSBJDMX_TZCPBJ,:XLXSBJDMX_CPBJ,:XLXSBJDMX_YXJG,:XLXSBJDMX_YZ,:XLXSBJDMX_YSCP,:XLXSBJDMX_BJSDBZ, :XLXSBJDMX_JGBJJ, :XLXSBJDMX_CLCB, :XLXSBJDMX_JGBBJ, ");
							tsqlBJDMX.Add("      :XLXSBJDMX_DZSC, :XLXSBJDMX_WHR, :XLXSBJDMX_WHRID, :XLXSBJDMX_WHSJ,:XLXSBJDMX_BJJE,:XLXSBJDMX_TZQBJJE,:XLXSBJDMX_JGBBJJCE,:XLXSBJDMX_JGBBJJCL,:XLXSBJDMX_CLZL,");
							tsqlBJDMX.Add("      :XLXSBJDMX_BJDHQCLCB,:XLXSBJDMX_CLCBJCL,:XLXSBJDMX_JGBBJLJJCL,:XLXSBJDMX_WBBJDID,:XLXSBJDMX_DRHH,:XLXSBJDMX_WLID,:XLXSBJDMX_BZ,:XLXSBJDMX_CJDID)");
							
                            // Incremented before use: if GetMaxXH returned 12 and the sheet has
                            // three lines, they get 13, 14 and 15.
                            XH ++;
                            
							// MaxXH keeps the first new number, 13 in that example; the calls
							// after the loop take MaxXH and MaxXH - 1.
							if (i == 0)
							{
								MaxXH = XH;
							}
							
							XLBZID = TDS.Tables[0].Rows[i]["WXXLCJDMX_XLBZID"].ToString().Trim();
							// Voltage text has K turned to k and v to V, so 10KV becomes 10kV; a
							// blank value becomes a single space.
							DYDJID = TDS.Tables[0].Rows[i]["WXXLCJDMX_DYDJID"].ToString().Trim().Replace('K','k').Replace('v','V');
							DYDJID = DYDJID.Equals("") ? " " : DYDJID;
							
							var tmpCJSL = CMISproConvert.StrToFloat(TDS.Tables[0].Rows[i]["WXXLCJDMX_CJSL"].ToString().Trim());
							
							tsqlBJDMX.ParamByName("XLXSBJDMX_BJDID").Value = BJDID;
							tsqlBJDMX.ParamByName("XLXSBJDMX_XH").Value = XH;
							tsqlBJDMX.ParamByName("XLXSBJDMX_XSSX").Value = XSSX;
							tsqlBJDMX.ParamByName("XLXSBJDMX_XLXHID").Value = XLXHID;
							tsqlBJDMX.ParamByName("XLXSBJDMX_XLGGID").Value = XLGGID;
							tsqlBJDMX.ParamByName("XLXSBJDMX_XLBZID").Value = XLBZID;

							// The XD columns start equal to the line's model and packaging.
							tsqlBJDMX.ParamByName("XLXSBJDMX_XDXLXHID").Value = XLXHID;
							tsqlBJDMX.ParamByName("XLXSBJDMX_XDXLBZID").Value = XLBZID;
							
							tsqlBJDMX.ParamByName("XLXSBJDMX_DYDJID").Value = DYDJID;
							tsqlBJDMX.ParamByName("XLXSBJDMX_JLDW").Value = JLDW;							
							tsqlBJDMX.ParamByName("XLXSBJDMX_XLYSID").Value = XLBJDInfo.GetDefaultYSID(XLXHID,XLGGID); 
							tsqlBJDMX.ParamByName("XLXSBJDMX_BJCPSD").Value = "N";							
							BJCP = XLBJDUtils.GroupBJCPXX(XLXHID,XLGGID,DYDJID);
							tsqlBJDMX.ParamByName("XLXSBJDMX_BJCP").Value = BJCP;
							tsqlBJDMX.ParamByName("XLXSBJDMX_BJSL").Value = tmpCJSL;
							
							// All prices and costs start at zero; CalcBJDMXAfterIns runs on the
							// new lines after the loop.
							tsqlBJDMX.ParamByName("XLXSBJDMX_JGBBJ").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_TZQCPBJ").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_TZCPBJ").Value = 0;
							tsqlBJDMX.ParamByName("XLXSBJDMX_CPBJ").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_BJSDBZ").Value = "N";
							tsqlBJDMX.ParamByName("XLXSBJDMX_YXJG").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_JGBJJ").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_CLCB").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_CLZL").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_BJDHQCLCB").Value = 0d;
							
							// Amounts are quantity times CPBJ rounded to two places; CPBJ was just
							// set to 0, so a quantity of 150 gives 0.
							tsqlBJDMX.ParamByName("XLXSBJDMX_BJJE").Value = NumberUtils.RoundX(tmpCJSL*Convert.ToDouble(tsqlBJDMX.ParamByName("XLXSBJDMX_CPBJ").Value),2);							
							tsqlBJDMX.ParamByName("XLXSBJDMX_TZQBJJE").Value = NumberUtils.RoundX(tmpCJSL*Convert.ToDouble(tsqlBJDMX.ParamByName("XLXSBJDMX_CPBJ").Value),2);							
							tsqlBJDMX.ParamByName("XLXSBJDMX_JGBBJJCE").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_JGBBJJCL").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_CLCBJCL").Value = 0d;
							tsqlBJDMX.ParamByName("XLXSBJDMX_JGBBJLJJCL").Value = 0d;
							
							tsqlBJDMX.ParamByName("XLXSBJDMX_CJDID").Value = grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_CJBH"].ToString().Trim();
							tsqlBJDMX.ParamByName("XLXSBJDMX_WBBJDID").Value = "";
							tsqlBJDMX.ParamByName("XLXSBJDMX_DRHH").Value = 0;
							tsqlBJDMX.ParamByName("XLXSBJDMX_WLID").Value = "";
							tsqlBJDMX.ParamByName("XLXSBJDMX_WGCPBZ").Value = "N";
							tsqlBJDMX.ParamByName("XLXSBJDMX_YZ").Value = "";
							tsqlBJDMX.ParamByName("XLXSBJDMX_YSCP").Value = "";
							tsqlBJDMX.ParamByName("XLXSBJDMX_BZ").Value = "";
							
							// DZSC is Y or N according to ISDZBZ for the packaging ID.
							if(XLBJDUtils.ISDZBZ(XLBZID))
							{
								tsqlBJDMX.ParamByName("XLXSBJDMX_DZSC").Value = "Y";
							}
							else
							{
								tsqlBJDMX.ParamByName("XLXSBJDMX_DZSC").Value = "N";
							}
							
							tsqlBJDMX.ParamByName("XLXSBJDMX_WHR").Value = tSession.UserName;
							tsqlBJDMX.ParamByName("XLXSBJDMX_WHRID").Value = tSession.UserId;
							tsqlBJDMX.ParamByName("XLXSBJDMX_WHSJ").Value = DateTime.Now;								
							
							tDB.ExecSQL(tsqlBJDMX);
							
							tsqlBJDMX.Clear();
							
							// Companion row keyed by the same BJDID and XH as the line just
							// inserted.
							tsqlBJDMX.Add(@"INSERT INTO XLXSBJDYZZ0
                                   (XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH,XLXSBJDYZZ0_YZZ01 ,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,
		                            XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10,
			                        XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,
			                        XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18 ,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20)
                            VALUES( :XLXSBJDYZZ0_BJDID,:XLXSBJDYZZ0_XH,:XLXSBJDYZZ0_YZZ01 ,:XLXSBJDYZZ0_YZZ02,:XLXSBJDYZZ0_YZZ03,:XLXSBJDYZZ0_YZZ04,:XLXSBJDYZZ0_YZZ05,
		                            :XLXSBJDYZZ0_YZZ06,:XLXSBJDYZZ0_YZZ07,:XLXSBJDYZZ0_YZZ08,:XLXSBJDYZZ0_YZZ09,:XLXSBJDYZZ0_YZZ10,
			                        :XLXSBJDYZZ0_YZZ11,:XLXSBJDYZZ0_YZZ12,:XLXSBJDYZZ0_YZZ13,:XLXSBJDYZZ0_YZZ14,:XLXSBJDYZZ0_YZZ15,
			                        :XLXSBJDYZZ0_YZZ16,:XLXSBJDYZZ0_YZZ17,:XLXSBJDYZZ0_YZZ18 ,:XLXSBJDYZZ0_YZZ19,:XLXSBJDYZZ0_YZZ20)");

							tsqlBJDMX.ParamByName("XLXSBJDYZZ0_BJDID").Value = BJDID;
							tsqlBJDMX.ParamByName("XLXSBJDYZZ0_XH").Value = XH;
							
							// j is padded to two digits to build the column names, so 7 gives
							// YZZ07 in both the source row and the target parameters.
							for(int j=1;j<=20;j++)
							{
								string tmpDH = j.ToString().PadLeft(2,'0');
								tsqlBJDMX.ParamByName("XLXSBJDYZZ0_YZZ" + tmpDH).Value = CMISproConvert.StrToFloat(TDS.Tables[0].Rows[i]["XLXSCJDYZZ0_YZZ" + tmpDH].ToString().Trim(),0);
							}
							
							tDB.ExecSQL(tsqlBJDMX);
                        }

                        // Both calls get MaxXH - 1 for this quote; CLGZ is passed by ref here and
                        // again to CalcBJDMXAfterIns.
                        XLBJDUtils.UpdateXDXLBZID(tDB, tsqlBJDMX, BJDID, "", MaxXH - 1,ref CLGZ);
                        XLBJDUtils.SyncSpecGroupsFromQuoteDetails(tDB, tSession, BJDID, "", MaxXH - 1);
                        
                        // The calculation also takes options BJU002 and BJU018, the default unit
                        // and the current user.
                        XLBJDCalcUtils.CalcBJDMXAfterIns(tDB, tsqlBJDMX, BJDID, MaxXH, GetOption(100860000,"BJU002"), MRJLDW, GetOption(100860000,"BJU018"), tSession.UserId, tSession.UserName,ref CLGZ);

                        tsqlBJDMX.Clear();
						// Flags the sheet as imported, the flag the DRBZ filter tests; it is
						// committed together with the new lines.
						tsqlBJDMX.Add(" update WXXLCJD set  WXXLCJD_YDRBJD='Y' where WXXLCJD_CJBH = :pCJBH ");
						tsqlBJDMX.ParamByName("pCJBH").Value = grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_CJBH"].ToString().Trim();
						tDB.ExecSQL(tsqlBJDMX);

                        tDB.CommitTrans();
                        DialogOperationScript DOS = new DialogOperationScript(this);
                        ShowMessage("导入成功!");
                        // The window closes only after a successful commit.
                        CloseWindow();
                    }
                    catch (Exception ex)
                    {
                        // Undoes the header updates and every inserted line together.
                        tDB.RollbackTrans();
                        
                        ShowMessage("导入出现异常情况：" + ex.Message.ToString());
                    }
				}
				else
				{
					// A sheet with no lines also undoes the header updates made above.
					tDB.RollbackTrans();
					ShowMessage("导入明细数量为0，请重新选择！");
				}
			}
		}
		
		protected void btnCKMX_Click(object sender, System.EventArgs e)
		{
			// Without a selection only a message is shown; otherwise the dialog gets the sheet
			// number, the target quote and txtOpen's client ID, plus btnAutoClose's client ID.
			if(grdWXXLCJD.SelectedIndex < 0)
			{   
				ShowMessage("请选择处理记录！");
			}
			else
			{
				TPageParams BcommonPP = new TPageParams();
				
				BcommonPP.UrlPath = "WXXLCJDMXList.aspx";
				BcommonPP.AddString("CJBH",grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_CJBH"].ToString().Trim());
				BcommonPP.AddString("BJDID",PageParam.GetRTrimString("BJDID"));
				BcommonPP.AddString("txtOpen",txtOpen.ClientID);
				
				OpenDialogClickBtn( BcommonPP , this.btnAutoClose.ClientID);
			}
		}
		
		protected void grdWXXLCJD_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
		{
			// Opens the same dialog as the detail button, for the row that was double-clicked.
			TPageParams BcommonPP = new TPageParams();
				
			BcommonPP.UrlPath = "WXXLCJDMXList.aspx";
			BcommonPP.AddString("CJBH",grdWXXLCJD.DataKeys[grdWXXLCJD.SelectedIndex]["WXXLCJD_CJBH"].ToString().Trim());
			BcommonPP.AddString("BJDID",PageParam.GetRTrimString("BJDID"));
			BcommonPP.AddString("txtOpen",txtOpen.ClientID);
			
			OpenDialogClickBtn( BcommonPP , this.btnAutoClose.ClientID);
		}
		
		protected void btnAutoClose_Click(object sender, System.EventArgs e)
        {
            // Closes this page only when the hidden field holds CLOSE; any other value leaves it
            // open.
            if (this.txtOpen.Value.Trim().Equals("CLOSE"))
            {
            	CloseWindow();
            }
        }
		
		/// <summary>
		/// Hides the base Master behind a MasterSingleGrid-typed property so Page_Load can set its
		/// Enable flags; the cast throws if the master page is another type.
		/// </summary>
		public new MasterSingleGrid Master
		{
			get
			{
				return (MasterSingleGrid)(base.Master);
			}
		}
	}
}
