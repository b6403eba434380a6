/*
 * Lists material-list rows from XLXSCLQD in a grid and copies the checked ones into XLXSBJDMX, the
 * detail table of the quote whose BJDID arrives as a page parameter. Page_Load hands the entities,
 * the query page name and the grid's key columns to SingleGridBase. Every standard query and every
 * page change rebuilds the SELECT with GetQuerySql from the shared MaterialListQuery fields before
 * the base class runs it. btnQR_Click inserts one detail row per checked grid row inside a single
 * DBERP transaction. It then runs the XLBJDUtils and XLBJDCalcUtils follow-up steps and commits,
 * or rolls everything back on the first error.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC.Utils;
using System.Text;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Entity for the XLXSCLQD table in DBERP, under the same Umid as both pages. Its select is not
    /// used as is, because QuerySelSql is replaced with GetQuerySql before every query and every
    /// page change.
    /// </summary>
    [TableMapAttribute(DB = "DBERP", DbTableName = "XLXSCLQD", Umid = 100860174, UseWhr = false, IsWorkFlow = false)]
    public class MaterialListEntity : EntityManager
    {
        public MaterialListEntity() 
        {
        }
    }

    public class XLBJD_PLDRList : SingleGridBase
    {
        protected Table ButtonTable;
        protected gtToolButton ImportButton;
        protected gtGridView ContentGrid;

        /// <summary>
        /// These two instances are handed to the base class in Page_Load as CurEntity and
        /// CurQueryEntity. GetQuerySql reads filters through CurQueryEntity and adds its SQL
        /// parameters to this entity's Param, so the parameters land on the entity that is queried.
        /// </summary>
        MaterialListEntity entity = new MaterialListEntity();
        MaterialListQuery queryEntity = new MaterialListQuery();
        /// <summary>
        /// Typed view of the master page, used below to disable toolbar buttons.
        /// </summary>
        public new MasterSingleGrid Master
        {
            get
            {
                return (MasterSingleGrid)base.Master;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // All module settings are assigned before base.InitPage(), which is called after them.
            // UMID matches the Umid on MaterialListEntity.
            UMID = 100860174;
            UMName = "按材料清单导入";
            CurMaster = this.Master;
            ModuleGV = ContentGrid;
            CurEntity = entity;
            CurQueryEntity = queryEntity;
            // Points at XLJGB_PLDRQuery.aspx, the filter form that uses the same MaterialListQuery
            // field set.
            sQueryURLTarget = "XLJGB_PLDRQuery.aspx";
            PageHeight = 400;
            PageWidth = 500;
            // The grid keeps these five columns as DataKeys. btnQR_Click reads the first four of
            // them by name from the checked rows, so each name must also be a column selected by
            // GetQuerySql.
            DataKeyNames = new string[] { "XLXSCLQD_XLXHID", "XLXSCLQD_XLGGID", "XLXSCLQD_XLBZID", "XLXSCLQD_DYDJID", "XLXSCLQD_CLZL" };

            //设置按钮可用
            this.Master.EnableNewBtn = false;
            // These six toolbar buttons are disabled; the page's own action is btnQR_Click.
            this.Master.EnableCopyBtn = false;
            this.Master.EnableEditBtn = false;
            this.Master.EnableDeleteBtn = false;
            this.Master.EnableViewBtn = false;
            this.Master.EnablePrintBtn = false;

            base.InitPage();

            // A client-side double-click on a row returns false and so has no effect.
            ModuleGV.OnClientDblClick = "return false;";
        }
        /// <summary>
        /// Order matters here. The entity is prepared from the query conditions first, then it
        /// receives the SQL and its parameters from GetQuerySql, then the base query runs and the
        /// grid is bound to the result.
        /// </summary>
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            base.InitEntityByCondition();

            entity.EntityTable.QuerySelSql = this.GetQuerySql();

            base.Master_OnStandardQuery(sender, e);

            entity.GridDataBind(ContentGrid, tSession);
        }
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            base.moduleGV_RowDataBound(sender, e);
        }
        /// <summary>
        /// Paging runs the query again, so the same SQL is rebuilt here. SelectedIndex is set to -1
        /// so that no row stays selected on the new page.
        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            base.InitEntityByCondition();

            entity.EntityTable.QuerySelSql = this.GetQuerySql();

            ContentGrid.SelectedIndex = -1;
            base.moduleGV_PageIndexChanging(sender, e);
        }

        protected void btnQR_Click(object sender, EventArgs e)
        {
            // CheckedRowIndexs is a comma-separated list of row indexes such as "0,2,5". When it
            // is empty nothing was checked, and the method stops with a message.
            if (string.IsNullOrEmpty(ContentGrid.CheckedRowIndexs))
            {
                ShowMessage("请勾选需要导入的记录！");
                return;
            }

            // An empty BJU002 option falls back to 5, and any value is clamped to 0..8. For
            // example, 12 becomes 8 and -1 becomes 0.
            int BJU002 = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (BJU002 < 0)
                BJU002 = 0;
            else if (BJU002 > 8)
                BJU002 = 8;
            string cErrorMsg = "";
            int iXLXSBJDMX_XH = 0;

            string BJU003 = GetOption(100860000, "BJU003");

            string JLDW = PageParam.GetRTrimString("JLDW");
            string BJLY = PageParam.GetRTrimString("BJLY");
            string BJFLID = PageParam.GetRTrimString("BJFLID");
            string BJDHQLY = PageParam.GetRTrimString("BJDHQLY");
            string BJRQ = PageParam.GetRTrimString("BJRQ");
            string CPBJMRXSWS = PageParam.GetRTrimString("CPBJMRXSWS");

            // Option XLJGU007 of module 102579000 selects how spec strings are normalised in the
            // loop: "A", "B", or anything else for no change.
            string XDLXGGJGFS = GetOption(102579000, "XLJGU007");

            bool bInsertXlXsBjdMx = false; //是否导入报价单明细表

            //获取选中行的行索引
            string[] selectRows = ContentGrid.CheckedRowIndexs.Split(new char[] { ',' });

            // The rest runs only when BJDID is passed; without it the click ends without a
            // message. All inserts and follow-up steps share one DBERP transaction.
            if (!string.IsNullOrEmpty(PageParam.GetRTrimString("BJDID")))
            { // 在首页单击“导入按钮”时
                TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder tSql = new SqlBuilder(tDatabase);
                try
                {//从这里做开始控制
                    tDatabase.BeginTrans();
                    
                    string BJDID = PageParam.GetRTrimString("BJDID");
                   
                    // Numbering continues after the quote's current largest XH and XSSX, with
                    // single quotes in BJDID doubled for the filter literal. Example: a current
                    // max XH of 7 and three checked rows give XH 8, 9 and 10.
                    int iMaxXH = CMISproDataBase.GetMaxXH("DBERP", "XLXSBJDMX", "XLXSBJDMX_XH", "XLXSBJDMX_BJDID='" + PageParam.GetRTrimString("BJDID").Replace("'", "''") + "'");
                    int iMaxXSSX = CMISproDataBase.GetMaxXH("DBERP", "XLXSBJDMX", "XLXSBJDMX_XSSX", "XLXSBJDMX_BJDID = '" + PageParam.GetRTrimString("BJDID").Replace("'", "''") + "'");

                    string XLXHID = "";
                    string XLGGID = "";
                    string XLBZID = "";
                    string DYDJID = "";

                    #region 导入数据

                    for (int h = 0; h < selectRows.Length; h++)
                    {
                        // tSql is cleared and the INSERT rebuilt for every row, so the parameters
                        // set below belong to this row only.
                        tSql.Clear();

                        tSql.Add(" insert into XLXSBJDMX( ");
                        tSql.Add("    XLXSBJDMX_BJDID, XLXSBJDMX_XH,XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID,XLXSBJDMX_WGCPBZ,XLXSBJDMX_XDXLXHID,XLXSBJDMX_XDXLBZID,  ");
                        tSql.Add("    XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_JLDW,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ, ");
                        tSql.Add("    XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB, XLXSBJDMX_JGBBJ,XLXSBJDMX_DZSC,XLXSBJDMX_WHR,XLXSBJDMX_WHRID,XLXSBJDMX_WHSJ,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_CLZL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJLJJCL) ");
                        tSql.Add(" values(");
                        tSql.Add("    :XLXSBJDMX_BJDID, :XLXSBJDMX_XH, :XLXSBJDMX_XSSX, :XLXSBJDMX_XLXHID, :XLXSBJDMX_XLGGID,:XLXSBJDMX_WGCPBZ,:XLXSBJDMX_XDXLXHID,:XLXSBJDMX_XDXLBZID,  ");
                        tSql.Add("    :XLXSBJDMX_XLBZID, isnull(:XLXSBJDMX_DYDJID,' '), :XLXSBJDMX_XLYSID, :XLXSBJDMX_BJCP, ");
                        tSql.Add("    :XLXSBJDMX_JLDW, :XLXSBJDMX_TZQCPBJ,:XLXSBJDMX_TZCPBJ,:XLXSBJDMX_CPBJ, :XLXSBJDMX_JGBJJ, :XLXSBJDMX_CLCB, :XLXSBJDMX_JGBBJ, ");
                        tSql.Add("    :XLXSBJDMX_DZSC, :XLXSBJDMX_WHR, :XLXSBJDMX_WHRID, :XLXSBJDMX_WHSJ,:XLXSBJDMX_JGBBJJCL,:XLXSBJDMX_CLZL,:XLXSBJDMX_BJDHQCLCB,:XLXSBJDMX_CLCBJCL,:XLXSBJDMX_JGBBJLJJCL)");

                        iMaxXH = iMaxXH + 1;
                        iMaxXSSX = iMaxXSSX + 1;
                        //记录选中的最小序号，用于在导入报价单明细后，更新对应行的线对线标准
                        if (h == 0)
                        {
                            // The first new XH (8 in the example) is kept. The follow-up calls
                            // after the loop use it, or the value just below it (7), to address
                            // the rows added here.
                            iXLXSBJDMX_XH = iMaxXH;
                        }
                        //获取导出的选中数据
                        XLXHID = ContentGrid.DataKeys[int.Parse(selectRows[h])]["XLXSCLQD_XLXHID"].ToString().Trim();
                        XLGGID = ContentGrid.DataKeys[int.Parse(selectRows[h])]["XLXSCLQD_XLGGID"].ToString().Trim();
                        if (XDLXGGJGFS.Equals("A"))
                        {
                            // Mode A maps x, X and * all to ×, so "3x4" becomes "3×4". Each
                            // Replace feeds the next, so the order of the chain is what makes this
                            // work.
                            XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                        }
                        else if (XDLXGGJGFS.Equals("B"))
                        {
                            // Mode B maps x, X and × all to *, so "3×4" becomes "3*4".
                            XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                        }
                        XLBZID = ContentGrid.DataKeys[int.Parse(selectRows[h])]["XLXSCLQD_XLBZID"].ToString().Trim();
                        DYDJID = ContentGrid.DataKeys[int.Parse(selectRows[h])]["XLXSCLQD_DYDJID"].ToString().Trim();

                        #region 导入数据赋值
                        //单位名称
                        tSql.ParamByName("XLXSBJDMX_JLDW").Value = JLDW;
                        
                        //表格中的缆名称就包括了型号和电压等级
                        string cLMC = "";
                        // Example: model A1, voltage B2 and spec 3×4 give "A1-B2 3×4", and with no
                        // voltage the result is "A1 3×4". The name is built before DYDJID is
                        // turned into a space below, so an empty voltage never adds a dash.
                        if (string.IsNullOrEmpty(DYDJID))
                            cLMC = XLXHID + " " + XLGGID;
                        else
                            cLMC = XLXHID + "-" + DYDJID + " " + XLGGID;

                        //XLXSBJDMX_DYDJID的Null值报错，必须传入空格
                        DYDJID = DYDJID.Equals("")?" ":DYDJID;
                        tSql.ParamByName("XLXSBJDMX_BJDID").Value = BJDID;
                        tSql.ParamByName("XLXSBJDMX_XH").Value = iMaxXH;
                        tSql.ParamByName("XLXSBJDMX_XSSX").Value = iMaxXSSX;
                        tSql.ParamByName("XLXSBJDMX_XLXHID").Value = XLXHID;
                        tSql.ParamByName("XLXSBJDMX_XLGGID").Value = XLGGID;
                        tSql.ParamByName("XLXSBJDMX_XLBZID").Value = XLBZID;
                        tSql.ParamByName("XLXSBJDMX_DYDJID").Value = DYDJID;
                        // The XDXL model and standard start out as the row's own model and
                        // standard. UpdateXDXLBZID after the loop revisits the standard.
                        tSql.ParamByName("XLXSBJDMX_XDXLXHID").Value = XLXHID;
                        tSql.ParamByName("XLXSBJDMX_XDXLBZID").Value = XLBZID;
                        // The default colour is looked up with the normalised spec, so mode A or B
                        // also affects this lookup.
                        tSql.ParamByName("XLXSBJDMX_XLYSID").Value = XLBJDInfo.GetDefaultYSID(XLXHID, XLGGID);
                        tSql.ParamByName("XLXSBJDMX_BJCP").Value = cLMC;
                        // All price, cost and weight fields start at zero. Nothing in this loop
                        // computes them; CalcBJDMXAfterIns runs after the loop once at least one
                        // row has gone in.
                        tSql.ParamByName("XLXSBJDMX_JGBBJ").Value = 0.00;
                        tSql.ParamByName("XLXSBJDMX_TZQCPBJ").Value = 0.00;
                        tSql.ParamByName("XLXSBJDMX_TZCPBJ").Value = 0;
                        tSql.ParamByName("XLXSBJDMX_CPBJ").Value = 0.00;
                        tSql.ParamByName("XLXSBJDMX_JGBJJ").Value = 0.00;
                        tSql.ParamByName("XLXSBJDMX_CLCB").Value = 0.00;             
                        tSql.ParamByName("XLXSBJDMX_BJDHQCLCB").Value = 0.00;            
                        tSql.ParamByName("XLXSBJDMX_CLZL").Value = 0.00;              
                        tSql.ParamByName("XLXSBJDMX_JGBBJJCL").Value = 0.00;            
                        tSql.ParamByName("XLXSBJDMX_CLCBJCL").Value = 0.00;            
                        tSql.ParamByName("XLXSBJDMX_JGBBJLJJCL").Value = 0.00;           
                        tSql.ParamByName("XLXSBJDMX_WGCPBZ").Value = "N";          
                        // DZSC is "Y" when XLBJDUtils.ISDZBZ accepts the standard ID, and "N"
                        // otherwise.
                        if (XLBJDUtils.ISDZBZ(XLBZID))
                        {
                            tSql.ParamByName("XLXSBJDMX_DZSC").Value = "Y";                             
                        }
                        else
                        {
                            tSql.ParamByName("XLXSBJDMX_DZSC").Value = "N";                             
                        }
                        tSql.ParamByName("XLXSBJDMX_WHR").Value = tSession.UserName;
                        tSql.ParamByName("XLXSBJDMX_WHRID").Value = tSession.UserId;
                        // Each row takes its own DateTime.Now, so the WHSJ values of rows from one
                        // import can differ slightly.
                        tSql.ParamByName("XLXSBJDMX_WHSJ").Value = DateTime.Now;
                        #endregion

                        tDatabase.ExecSQL(tSql);

                        bInsertXlXsBjdMx = true;
                    }

                    #endregion

                    //更新报价单明细对应行的线对线报价标准
                    XLBJDUtils.UpdateXDXLBZID(tDatabase, tSql, BJDID, "", iXLXSBJDMX_XH - 1, ref cErrorMsg);
                    // An error message returned through cErrorMsg is turned into an exception, so
                    // the catch rolls back every row inserted above.
                    if (!string.IsNullOrEmpty(cErrorMsg))
                        throw new Exception(cErrorMsg);

                    //计算同步配置
                    XLBJDUtils.SyncSpecGroupsFromQuoteDetails(tDatabase, tSession, BJDID, "", iXLXSBJDMX_XH - 1);


                    // This flag is true only after at least one INSERT ran; the calculation then
                    // starts from the first new XH.
                    if (bInsertXlXsBjdMx)
                    {
                        XLBJDCalcUtils.CalcBJDMXAfterIns(tDatabase, tSql, BJDID, iXLXSBJDMX_XH, GetOption(100860000, "BJU002"), BJU003, GetOption(100860000, "BJU018"), tSession.UserId, tSession.UserName, ref cErrorMsg);
                        if (!string.IsNullOrEmpty(cErrorMsg))
                            throw new Exception(cErrorMsg);
                    }
                    
                    ShowMessage("导入完成！");                    
                    tDatabase.CommitTrans();
                }
                catch (Exception ex)
                {
                	// Any failure in this block, whether in parsing, an insert or a follow-up
                	// step, rolls back the whole import and shows the exception text.
                	tDatabase.RollbackTrans();
                    ShowMessage(ex.Message);
                }
            }
            
        }

        /// <summary>
        /// Builds the list SELECT and registers each filter value on entity.Param under the :p name
        /// used in the SQL text. A filter is added only when its query field is non-empty after
        /// trimming.
        /// </summary>
        private string GetQuerySql()
        {
            StringBuilder sQuerySql = new StringBuilder();

            sQuerySql.AppendLine("select XLXSCLQD_XLXHID, XLXSCLQD_XLGGID, XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_CLZL, ");
            // The XLBZ column shows the trimmed standard ID and its type name joined by '|', for
            // example "S1|name".
            sQuerySql.AppendLine("RTRIM(XLXSCLQD_XLBZID)||'|'||XLBZ_XLBZLXMC as XLBZ  ");
            sQuerySql.AppendLine("from XLXSCLQD left join XLBZ on XLBZ_XLBZID=XLXSCLQD_XLBZID ");
            //元数据后面关联了两个表XLXSBJXLGGTHB和XLBZB，因此筛选条件需要加上对应的表
            sQuerySql.AppendLine("left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID ");
            // WPID 'ZZZZ' is a fixed condition. The '1=1' lets every later filter start with
            // "and".
            sQuerySql.AppendLine(" where 1=1 and XLXSCLQD_WPID ='ZZZZ' ");
           

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("JGCZBID").Value.Trim()))
            {
                sQuerySql.AppendLine("\r\n and XLXSCLQD_JGCZBID = :pJGCZBID ");
                // Only the part before the first '|' is used, because the query page's cbxJGCZB
                // values have the form "ID|version". For example, "T01|2" gives T01.
                entity.Param.Add("pJGCZBID", CurQueryEntity.FieldByName("JGCZBID").Value.Trim().Split('|')[0]);
            }

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("JGCZBBBID").Value.Trim()))
            {
                sQuerySql.AppendLine("\r\n and XLXSCLQD_JGCZBBBID = :pJGCZBBBID ");
                entity.Param.Add("pJGCZBBBID", CurQueryEntity.FieldByName("JGCZBBBID").Value.Trim());
            }
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("CPMLID").Value.Trim()))
            {
                sQuerySql.AppendLine("\r\n and XLXSCLQD_CPMLID = :pCPMLID ");
                entity.Param.Add("pCPMLID", CurQueryEntity.FieldByName("CPMLID").Value.Trim());
            }
            // Model filter: a JQPP flag of "true", in any letter case, selects exact equality.
            // Otherwise a contains match is used, so A1 becomes %A1%.
            if (!CurQueryEntity.FieldByName("XLXHIDJQPP").Value.ToString().Trim().ToUpper().Equals("TRUE"))
            {
                if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("XLXHID").Value.Trim()))
                {
                    sQuerySql.AppendLine("\r\n and XLXSCLQD_XLXHID like :pXLXHID ");
                    entity.Param.Add("pXLXHID", "%" + CurQueryEntity.FieldByName("XLXHID").Value.Trim() + "%");
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("XLXHID").Value.Trim()))
                {
                    sQuerySql.AppendLine(" and XLXSCLQD_XLXHID = :pXLXHID ");
                    entity.Param.Add("pXLXHID", CurQueryEntity.FieldByName("XLXHID").Value.Trim());
                }
            }
            //规格精确匹配
            if (!CurQueryEntity.FieldByName("XLGGIDJQPP").Value.ToString().Trim().ToUpper().Equals("TRUE"))
            {
                // Specs are matched against XLGGIDCH of the joined XLXSBJXLGGTHB row, not against
                // the spec stored in XLXSCLQD. Input * is turned into × first, so "3*4" searches
                // for %3×4%.
                if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("XLGGID").Value.Trim()))
                {
                    sQuerySql.AppendLine("  and XLXSBJXLGGTHB_XLGGIDCH like :pXLGGID ");
                    entity.Param.Add("pXLGGID", "%" + CurQueryEntity.FieldByName("XLGGID").Value.Trim().Replace("*", "×") + "%");
                }
            }
            else
            {
                string cXLGG = CurQueryEntity.FieldByName("XLGGID").Value.Trim();
                if (!string.IsNullOrEmpty(cXLGG))
                {
                    // In exact mode with two or more comma-separated specs, such as "3*4,5*6", the
                    // whole string (× for *, quotes doubled) goes to CMISproDataBase.GetWhereEqual
                    // and its result is inlined. A single spec uses :pXLGGID instead. The query
                    // page refuses several specs without exact matching.
                    string[] sXLGG = cXLGG.Split(new Char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                    if(sXLGG.Length>=2)
                    {
                        sQuerySql.AppendLine("  and " + CMISproDataBase.GetWhereEqual(" XLXSBJXLGGTHB_XLGGIDCH ", cXLGG.Replace('*', '×').Replace("'", "''")));
                    }
                    else
                    {
                        sQuerySql.AppendLine("  and XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                        entity.Param.Add("pXLGGID", CurQueryEntity.FieldByName("XLGGID").Value.Trim().Replace("*", "×"));
                    }
                }
            }

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("ST").Value.Trim()))
            {
                // ST filters by standard ID exactly, while BZMC uses a contains match on the
                // standard type name from the joined XLBZ.
                sQuerySql.AppendLine(" and XLXSCLQD_XLBZID = :pST ");
                entity.Param.Add("pST", CurQueryEntity.FieldByName("ST").Value.Trim());
            }
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BZMC").Value.Trim()))
            {
                sQuerySql.AppendLine(" and XLBZ_XLBZLXMC like :pBZMC ");
                entity.Param.Add("pBZMC", "%" + CurQueryEntity.FieldByName("BZMC").Value.Trim() + "%");
            }
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("DYDJ").Value.Trim()))
            {
                sQuerySql.AppendLine(" and XLXSCLQD_DYDJID = :pDYDJ ");
                entity.Param.Add("pDYDJ", CurQueryEntity.FieldByName("DYDJ").Value.Trim());
            }
            // Rows come out grouped by model and, within each model, ordered by the list's XH.
            sQuerySql.AppendLine("  order by XLXSCLQD_XLXHID, XLXSCLQD_XH ");


            return sQuerySql.ToString();

        }

    }

    /// <summary>
    /// Filter fields read by GetQuerySql by these names. Only JGCZBID, JGCZBBBID, CPMLID, XLXHID,
    /// XLGGID, the two JQPP flags, ST, BZMC and DYDJ affect the list query.
    /// </summary>
    public class MaterialListQuery : TBaseNamedQuery
    {
        public MaterialListQuery()
        {
            AddFieldDefs("JGCZBID", "结构尺重表编码");
            AddFieldDefs("JGCZBBBID", "结构尺重表版本号");
            AddFieldDefs("JGCZBID2", "结构尺重表号");
            AddFieldDefs("CPMLID", "产品目录");
            AddFieldDefs("XLXHID", "型号");
            AddFieldDefs("XLXHIDJQPP", "型号精确匹配");
            AddFieldDefs("XLGGID", "规格");
            AddFieldDefs("XLGGIDJQPP", "规格精确匹配");
            AddFieldDefs("ST", "标准");
            AddFieldDefs("BZMC", "标准名称");
            AddFieldDefs("DYDJ", "电压等级");
            AddFieldDefs("PXFS", "排序方式");
            AddFieldDefs("XSBJCLWL", "显示报价材料物料");
            AddFieldDefs("FJDDZB", "非加点对照表");
            AddFieldDefs("JCXFDZBZ", "仅查询非定制标准");
            AddFieldDefs("GYFLSSGC", "工艺分类所属工厂");
            
        }
    }

}
