/*
 * Lists the detail rows of the record named by the BJDID page parameter in a grid beside a
 * checkbox tree, and runs batch edits on those rows. Each tree node's Value encodes a filter, and
 * GetCondition turns the filters into a SQL where fragment that both the grid query and every
 * batch handler reuse. A batch handler works on the XLXSBJDMX_XH keys of the checked rows. When no
 * row is checked, it copies all matching keys into V_BJDXH under a fresh id and removes them
 * afterwards. Menu items open dialog pages, and hidden-field refresh handlers apply the values.
 * Confirmed actions re-enter their handler once the answer is stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW.Page;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Builds on TreeGridBase. CurEntity, CurQueryEntity, CurSelectedNote, InitEntityByCondition,
    /// the area-update calls and the grid event overrides come from that base. Page_Load wires this
    /// page's grid, entity and query entity into them before base.InitPage runs, so all later
    /// handlers see the same objects.
    /// </summary>
    public class XLBJD_PLTJList : TreeGridBase
    {
        /// <summary>
        /// Data entity handed to the base as CurEntity. Every query path sets its
        /// EntityTable.QuerySelSql to text from GetQuerySQL, then binds grdContentGrid through it
        /// or lets the base page or sort with it.
        /// </summary>
        private QuoteDetailManager entity = new QuoteDetailManager();
        /// <summary>
        /// Query entity handed to the base as CurQueryEntity. GetCondition and BuildTree read its
        /// fields by name, such as XTBJCP, CPYT, XLJGID, ZJMS/ZJMZ, BJSLS/BJSLZ, BJJES/BJJEZ,
        /// DJS/DJZ, JMBGS, XLGGID, BH and XJBJCEWF. A blank value in a range field, or "0", means
        /// that side has no bound.
        /// </summary>
        private CableQuoteBatchFilter queryentity = new CableQuoteBatchFilter();

        /// <summary>
        /// Assigned only on the pass of Page_Load that is not a GtPostBack, where it is clamped to
        /// 0..8. A GtPostBack request gets a new page object and returns before the assignment, so
        /// the field stays at its default 0 there; only code on the first path should read it.
        /// </summary>
        private int iXSWS; //报价小数位数

        protected Table CustomButton;
        protected gtToolButton btnPLTJ;
        protected gtToolButton btnPLSCMX;
        protected gtToolButton btnGXBJCP;
        /// <summary>
        /// These refresh buttons are handed to dialog pages by ClientID. btnRefresh pairs with
        /// txtPLSZYZList and txtJMBGS, btnRefreshBJSF with txtBJSF, btnRefreshBJXF with txtBJXF,
        /// and btnRefreshLJJCL and btnRefreshBJXJ with txtTZZ. Each click handler reads its own
        /// field and writes the batch change.
        /// </summary>
        protected gtButton btnRefresh;
        protected gtButton btnOnlyRefresh;
        protected gtButton btnRefreshBJSF;
        protected gtButton btnRefreshBJXF;
        protected gtButton btnRefreshLJJCL;
        protected gtButton btnRefreshBJXJ;
        protected gtGridView grdContentGrid;
        /// <summary>
        /// Parsed by btnRefresh_Click as "id|value|flags". btnPLTJ_MenuItemClick empties it on
        /// every menu click, so a stale value from an earlier dialog is not applied again.
        /// </summary>
        protected HiddenField txtPLSZYZList;
        /// <summary>
        /// Percentage read by btnRefreshBJSF_Click and bound as :pUpdCPBJ, for example "5" for five
        /// percent.
        /// </summary>
        protected HiddenField txtBJSF;
        /// <summary>
        /// Percentage read by btnRefreshBJXF_Click and bound as :pUpdCPBJ in the lowering formulas.
        /// </summary>
        protected HiddenField txtBJXF;
        /// <summary>
        /// When it is non-empty, btnRefresh_Click first passes it to XLBJDUtils.UpdateJMBGS. It
        /// then calls PLTJ_BJDYZ with an empty string in the argument slot that otherwise receives
        /// tBJFLXX.SimplifiedReportUserId.
        /// </summary>
        protected HiddenField txtJMBGS;
        /// <summary>
        /// Shared by two dialogs. btnRefreshLJJCL_Click expects exactly five '|' parts and
        /// btnRefreshBJXJ_Click exactly four; each returns without touching data when the count
        /// differs.
        /// </summary>
        protected HiddenField txtTZZ;
        /// <summary>
        /// Scope flag set in btnPLTJ_MenuItemClick: "C" when no grid row is checked, "N" otherwise.
        /// Handlers treat "N" as the list of checked XH keys and "C" as every row matching
        /// GetCondition, copied into V_BJDXH.
        /// </summary>
        protected HiddenField txtPLSZAll;

        /// <summary>
        /// Hides base.Master behind a cast to MasterTreeGrid so the tree and button switches are
        /// reachable. A page placed under any other master type fails here with
        /// InvalidCastException.
        /// </summary>
        public new MasterTreeGrid Master
        {
            get { return (MasterTreeGrid)base.Master; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Base-page wiring: module id and name, master, grid, entities and query page target.
            // It sits before the IsGtPostBack exit, so it runs on every request.
            UMID = 100860174;
            UMName = "线缆销售报价单";
            CurMaster = this.Master;
            ModuleGV = grdContentGrid;
            CurEntity = this.entity;
            CurQueryEntity = this.queryentity;
            sQueryURLTarget = "XLBJD_PLTJQuery.aspx";

            PageHeight = 600;
            PageWidth = 750;
            // The standard new, view, edit, delete and attachment buttons are turned off. Rows
            // change only through the batch menu and buttons of this page.
            Master.EnableNewBtn = false;
            Master.EnableViewBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableAttachBtn = false;
            // The tree accepts no drops. The drag-drop override further down only forwards to the
            // base.
            Master.LeftTreeView.DropMode = DDropMode.Outsiding;
            Master.LeftTreeView.CanDrop = false;
            grdContentGrid.SetDefaultSortExpression();
            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            // Checkboxes appear on every node level. Only checked nodes without children feed
            // GetCheckedNodeSQL, so checking a parent alone adds no filter.
            Master.LeftTreeView.ShowCheckBoxes = TreeNodeTypes.All;
            // Every batch handler maps checked row indexes through DataKeys[row]["XLXSBJDMX_XH"].
            // Renaming or removing this key breaks all of them.
            DataKeyNames = new string[] { "XLXSBJDMX_XH" };
            // Column creation, tree events, header renames, the first query and the button switch
            // below run only when IsGtPostBack is false.
            if (IsGtPostBack)
                return;
            Master.LeftTreeView.InitEvents(true, true, false, false);

            // Quote decimals come from option BJU002. An empty option gives 5, and the result is
            // clamped: "12" becomes 8 and "-2" becomes 0. btnRefreshBJSF, btnRefreshBJXF and
            // btnRefreshLJJCL repeat the same rule for iBJU002.
            iXSWS = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (iXSWS < 0) iXSWS = 0;
            else if (iXSWS > 8) iXSWS = 8;

            //初始化调价因子列
            InitGrid(iXSWS, PageParam.GetRTrimString("BJDYZ"));
            // The four cost and price columns take the clamped precision. Factor and quote columns
            // created in InitGrid set their own precision there.
            grdContentGrid.FindColumnExByFieldName("XLXSBJDMX_BJDHQCLCB").NumberDecimalPlace = iXSWS;
            grdContentGrid.FindColumnExByFieldName("XLXSBJDMX_CLCB").NumberDecimalPlace = iXSWS;
            grdContentGrid.FindColumnExByFieldName("XLXSBJDMX_JGBJJ").NumberDecimalPlace = iXSWS;
            grdContentGrid.FindColumnExByFieldName("XLXSBJDMX_JGBBJ").NumberDecimalPlace = iXSWS;
            // When BJU003 resolves to "M", the quantity column shows whole numbers. GetCondition's
            // quantity bounds then scale Km rows by 1000 instead of M rows by 0.001.
            if (XLBJDUtils.GetDefaultBJU003(GetOption(100860000, "BJU003")).Equals("M"))
            {
                grdContentGrid.FindColumnExByFieldName("XLXSBJDMX_BJSL").NumberDecimalPlace = 0;
            }

            // Header renames from JGBBJBM and BJDHQLJBM happen only on the first GET. An empty
            // parameter keeps the header from the markup.
            if (!IsPostBack)
            {
                TreeWidth = 220;
                // BJDID is also kept in the query entity. The SQL built on this page reads it from
                // PageParam instead.
                CurQueryEntity.FieldByName("BJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
                if (!PageParam.GetRTrimString("JGBBJBM").Equals(""))
                    grdContentGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").HeaderText = PageParam.GetRTrimString("JGBBJBM");
                if (!PageParam.GetRTrimString("BJDHQLJBM").Equals(""))
                    grdContentGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").HeaderText = PageParam.GetRTrimString("BJDHQLJBM");
            }

            // InitPage runs after the dynamic columns and header texts are in place.
            base.InitPage();
            // A double-click on a row does nothing, in line with the disabled view and edit
            // buttons.
            ModuleGV.OnClientDblClick = "return false;";
            if (!IsPostBack)
            {
                // The first GET runs the full query path: it builds the tree first, then binds the
                // grid.
                Master_OnStandardQuery(null, null);
            }

            // When BJFLID is present, it is forwarded to the query page through QueryPageParam on
            // every request that reaches this point.
            if (!string.IsNullOrEmpty(PageParam.GetRTrimString("BJFLID")))
            {
                TPageParams Params = new TPageParams();
                Params.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));
                QueryPageParam = Params;
            }

            // Only the exact option value "N" hides the update-product button. An empty value or
            // any other value shows it.
            if (this.GetOption(100860000, "BJU011") == "N")
            {
                btnGXBJCP.Visible = false;
            }
            else { btnGXBJCP.Visible = true;  }

        }

        protected override void Master_OnStandardTreeNodeBeforePopulate(object sender, gtTreeViewNodeEventArgs e)
        {
            base.Master_OnStandardTreeNodeBeforePopulate(sender, e);
        }
        protected override void Master_OnStandardTreeNodePopulate(object sender, gtTreeViewNodeEventArgs e)
        {
            base.Master_OnStandardTreeNodePopulate(sender,e);
        }
        /// <summary>
        /// Rebinds the grid with GetQuerySQL as the filter stands when the event fires and clears
        /// the row selection before the base processes the change. Master_OnStandardTreeNodeChanged
        /// later runs the full query path again.
        /// </summary>
        protected override void Master_OnStandardTreeNodeBeforeChanged(object sender, gtTreeViewNodeEventArgs e)
        {
            base.InitEntityByCondition();
               CurEntity.EntityTable.QuerySelSql = GetQuerySQL();
            
            CurEntity.GridDataBind(grdContentGrid, tSession);
            grdContentGrid.SelectedIndex = -1;


            
            base.Master_OnStandardTreeNodeBeforeChanged(sender,e);
        }

        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            base.InitEntityByCondition();
            // BuildTree may replace every tree node, and GetCondition reads the tree's check marks
            // and selection, so the tree must be built before GetQuerySQL is called.
            BuildTree();

            // GetQuerySQL writes all values inline and binds no parameters, so leftover entity
            // parameters are cleared before the new text is assigned.
            CurEntity.Param.Clear();

            CurEntity.EntityTable.QuerySelSql = GetQuerySQL();
            CurEntity.GridDataBind(grdContentGrid, tSession);
            base.Master_OnStandardQuery(sender, e);
        }

        protected override void moduleGV_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

            }

            base.moduleGV_RowDataBound(sender, e);
        }

        /// <summary>
        /// A node change re-runs the whole query path. The tree is rebuilt too when no leaf is
        /// checked or when the tree-type setting has switched.
        /// </summary>
        protected override void Master_OnStandardTreeNodeChanged(object sender, gtTreeViewNodeEventArgs e)
        {
                base.Master_OnStandardTreeNodeChanged(sender, e);
                Master_OnStandardQuery(null, null);
        }

        protected override void Master_OnStandardTreeNodeDragDrop(object sender, gtTreeViewDragEventArgs e)
        {
            base.Master_OnStandardTreeNodeDragDrop(sender, e);
        }

        /// <summary>
        /// Every batch handler also calls this with (null, null) to reload the current page after a
        /// change. The SQL is rebuilt from the current filter each time.
        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            base.InitEntityByCondition();

            string sPage = GetQuerySQL();
            // With an active grid sort, the fixed ORDER BY is cut off so the base can apply its
            // own. For example, "... group by ... order by XLXSBJDMX_XSSX, XLXSBJDMX_XH " is cut
            // at the index of "order by". The match is case-sensitive against the lowercase text
            // GetQuerySQL writes.
            if (!string.IsNullOrEmpty(grdContentGrid.SortField) && !string.IsNullOrEmpty(grdContentGrid.SortOrder.ToString()))
            {
                const string orderStr = "order by";
                int num = sPage.IndexOf(orderStr);
                if (num > 0)
                    sPage = sPage.Substring(0, num);
            }
            CurEntity.EntityTable.QuerySelSql = sPage;
            base.moduleGV_PageIndexChanging(sender, e);
            grdContentGrid.SelectedIndex = -1;
           
        }

        /// <summary>
        /// Checking or unchecking a node changes GetCheckedNodeSQL. The grid is rebound at once,
        /// and the tree, form and menu areas are refreshed so the client sees the new state.
        /// </summary>
        protected override void Master_OnStandardTreeNodeCheckChanged(object sender, gtTreeViewNodeEventArgs e)
        {
            base.InitEntityByCondition();

            CurEntity.EntityTable.QuerySelSql = GetQuerySQL();
            CurEntity.GridDataBind(grdContentGrid, tSession);
            grdContentGrid.SelectedIndex = -1;

            TreeAreaUpdate();
            FormAreaUpdate();
            MenuAreaUpdate();
            base.Master_OnStandardTreeNodeCheckChanged(sender,e);
        }

        /// <summary>
        /// Sorting always drops the fixed ORDER BY, whether or not a sort field was set before.
        /// </summary>
        protected override void moduleGV_Sorting(object sender, GridViewSortEventArgs e)
        {
            base.InitEntityByCondition();
            string sPage = GetQuerySQL();
            const string orderStr = "order by";
            int num = sPage.IndexOf(orderStr);
            if (num > 0)
                sPage = sPage.Substring(0, num);
            CurEntity.EntityTable.QuerySelSql = sPage;
            base.moduleGV_Sorting(sender, e);
        }
        private void BuildTree()
        {
            // An empty string means no leaf is checked. The early return below keeps the current
            // tree when leaves are checked and the tree type has not switched. A switch is
            // detected by comparing CurSelectedNote.Text with the BJCP root label: "TRUE" with
            // another selection, or "FALSE" with that label selected. A blank or other XTBJCP
            // value never counts as a switch.
            string sSql = GetCheckedNodeSQL();
            //有勾选节点且未切换树类型时不刷新树
            if (!(CurQueryEntity.FieldByName("XTBJCP").Value.ToUpper().Trim().Equals("TRUE") && !CurSelectedNote.Text.Equals("报价产品")
                || CurQueryEntity.FieldByName("XTBJCP").Value.ToUpper().Trim().Equals("FALSE") && CurSelectedNote.Text.Equals("报价产品"))
                && (!sSql.Equals("")))
                return;

            // XTBJCP "TRUE" (any case, trimmed) gives the flat BJCP tree, expanded two levels.
            // Otherwise ExistXSCPML chooses between the catalog tree and the CPYT tree, both
            // expanded three levels. GetCondition branches on the same two flags, so its parsing
            // must match the tree built here.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("XTBJCP").Value.Trim()) &&
                CurQueryEntity.FieldByName("XTBJCP").Value.ToUpper().Trim().Equals("TRUE"))
            {
                RefreshTreeByBJCP(CurSelectedNote);
                Master.LeftTreeView.ExpandDepth = 2;
            }
            else
            {   
                if (!(XLBJDUtils.ExistXSCPML()))
                    RefreshTree(CurSelectedNote);
                else
                    RefreshTreeByCPML(CurSelectedNote);
             
                Master.LeftTreeView.ExpandDepth = 3;
            }

            TreeAreaUpdate();
        }

        protected void RefreshTree(gtTreeViewNode curNode)
        {
            // The old selection's Value is kept so that the rebuilt node with the same Value can
            // be selected again. This works because values are built the same way on every
            // rebuild.
            string strRadio = "";
            if (curNode != null)
            {
                strRadio = curNode.Value;
            }
            Master.LeftTreeView.Nodes.Clear();
            gtTreeViewNode ReadyNode = null;
            // The root "root1" is the no-filter value in GetCondition. It starts selected, and a
            // later match with the old Value adds that node's selection.
            ReadyNode = TreeViewAddNode(null, "产品用途", "root1", "", true, false, false);
            ReadyNode.Selected = true;
            ReadyNode.ChildNodes.Clear();

            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            gtTreeViewNode gtReadyNode = null;
            string sText = "";
            string sValue = "";
            // The record id is bound as :pBJDID in the group query and in every child query.
            string sCondtion = PageParam.GetRTrimString("BJDID");
            sqlCommand.Clear();
            // Returns one row per distinct CPYT, its name, DYDJFL and display order, limited to
            // model/voltage pairs that occur in this record's detail rows. Nulls become ' ', so
            // trimmed values compare as empty strings. The ORDER BY keeps rows of one CPYT
            // adjacent, which the neighbour test in the loop depends on.
            sqlCommand.Add("select distinct ");
            sqlCommand.Add("isnull(XLXHB_CPYT,' ') as XLXHB_CPYT,isnull(XLCPYT_CPYTMC,' ') as XLCPYT_CPYTMC,");
            sqlCommand.Add("isnull(XLDYDJB_DYDJFL,' ') as XLDYDJB_DYDJFL,isnull(XLCPYT_XSSX,-1) as PX ");
            sqlCommand.Add("from XLXHDYDJ ");
            sqlCommand.Add("left join XLXHB on XLXHB_XLXHID=XLXHDYDJ_XLXHID ");
            sqlCommand.Add("left join XLCPYT on XLCPYT_CPYT=XLXHB_CPYT ");
            sqlCommand.Add("left join XLDYDJB on XLDYDJB_DYDJID=XLXHDYDJ_DYDJID ");
            sqlCommand.Add("where 1=1 ");
            // The query-entity CPYT filter narrows only the groups. Each child query narrows by
            // its own group's CPYT instead.
            if (!CurQueryEntity.FieldByName("CPYT").Value.Trim().Equals(""))
                sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLCPYT_CPYT", CurQueryEntity.FieldByName("CPYT").Value.Trim()));
            sqlCommand.Add(" and exists( select 1 from XLXSBJDMX where XLXSBJDMX_BJDID =:pBJDID and XLXSBJDMX_XLXHID = XLXHB_XLXHID and XLXSBJDMX_DYDJID = XLXHDYDJ_DYDJID)");
            sqlCommand.Add("order by isnull(XLCPYT_XSSX,-1),isnull(XLXHB_CPYT,' '),isnull(XLDYDJB_DYDJFL,' ') ");
            sqlCommand.ParamByName("pBJDID").Value = sCondtion;
            DataSet dataSet = (DataSet)tDatabase.OpenDataSet(sqlCommand);

            for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
            {
                string sFl = "";
                // sFl keeps DYDJFL only when the row shares its CPYT with the next or previous
                // row, meaning the CPYT spans several rows. Example: rows (A,F1), (A,F2), (B,F1)
                // give A's groups the Values "F1|A" and "F2|A", while B's single row becomes "|B"
                // and its class is dropped.
                if (i < dataSet.Tables[0].Rows.Count - 1)
                {
                    if (dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim() == dataSet.Tables[0].Rows[i + 1]["XLXHB_CPYT"].ToString().Trim())
                    {
                        sFl = dataSet.Tables[0].Rows[i]["XLDYDJB_DYDJFL"].ToString().Trim();
                    }
                    else
                    {
                        if (i > 0)
                        {
                            if (dataSet.Tables[0].Rows[i - 1]["XLXHB_CPYT"].ToString().Trim() == dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim())
                            {
                                sFl = dataSet.Tables[0].Rows[i]["XLDYDJB_DYDJFL"].ToString().Trim();
                            }

                        }
                    }
                }
                else
                {
                    if (i > 0) 
                    {
                        if (dataSet.Tables[0].Rows[i - 1]["XLXHB_CPYT"].ToString().Trim() == dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim())
                        {
                            sFl = dataSet.Tables[0].Rows[i]["XLDYDJB_DYDJFL"].ToString().Trim();
                        }   
                    }

                }
                // The Value formats are "<NULL>" (no class, no CPYT), "F|<NULL>" (class without
                // CPYT), "F|CPYT" and "|CPYT". The child query below and GetCondition's CPYT
                // branch parse exactly these, so a new format needs both updated. Text is class
                // plus CPYT name, or a fixed label for blank cases.
                sValue = sFl + "|" + dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim();
                sText = sFl + dataSet.Tables[0].Rows[i]["XLCPYT_CPYTMC"].ToString().Trim();

                if (sFl.Equals("") && dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim().Equals(""))
                {
                    sValue = "<NULL>";
                    sText = "未指定产品用途";
                }
                else if (!sFl.Equals("") && dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim().Equals(""))
                {
                    sValue = sFl + "|<NULL>";
                    sText = sFl;
                }
                else if (sFl.Equals("") && !dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim().Equals(""))
                {
                    sValue = sFl + "|" + dataSet.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim();
                    sText = sFl + dataSet.Tables[0].Rows[i]["XLCPYT_CPYTMC"].ToString().Trim();
                }

                // A group node is added before its children are queried, so a group whose child
                // query returns no rows stays as an empty node.
                gtReadyNode = TreeViewAddNode(ReadyNode, sText, sValue, "", true, false, false);
                if (strRadio.Equals(sValue))
                {
                    gtReadyNode.Selected = true;
                }

                //增加电压等级

                string sTempValue = sValue.Trim();

                // One child query runs per group node. Each distinct model/voltage pair becomes a
                // leaf with Text "model voltage" and Value "model#@#voltage", the form that
                // ProcessLeafNode and GetCondition split on "#@#".
                sqlCommand.Clear();
                sqlCommand.Add("  select rtrim(XLXHDYDJ_XLXHID)||' '||rtrim(XLXHDYDJ_DYDJID) as Text,rtrim(XLXHDYDJ_XLXHID)||'#@#'||rtrim(XLXHDYDJ_DYDJID) as Value,'N' as HasChild ");
                sqlCommand.Add("  from XLXHDYDJ");
                sqlCommand.Add("  left join XLXHB on XLXHB_XLXHID=XLXHDYDJ_XLXHID");
                sqlCommand.Add("  left join XLDYDJB on XLDYDJB_DYDJID=XLXHDYDJ_DYDJID ");
                sqlCommand.Add("  where 1=1 ");
                sqlCommand.Add(" and exists (select 1 from XLXSBJDMX where XLXSBJDMX_BJDID =:pBJDID and XLXSBJDMX_XLXHID = XLXHB_XLXHID and XLXSBJDMX_DYDJID = XLXHDYDJ_DYDJID) ");
                sqlCommand.ParamByName("pBJDID").Value = sCondtion;
                // Narrowing follows the Value format: "<NULL>" keeps blank CPYT only, "F|<NULL>"
                // also adds the class, and the last branch filters by CPYT plus any class. temp[1]
                // always exists there because the remaining formats hold a '|'.
                if (sTempValue.Equals("<NULL>"))
                {
                    sqlCommand.Add(" and isnull(XLXHB_CPYT,' ')=' '");
                }
                else if (sTempValue.EndsWith("|<NULL>"))
                {
                    sqlCommand.Add(" and isnull(XLXHB_CPYT,' ')=' '");
                    char[] sposs = { '|' };
                    string[] temp = sTempValue.Trim().Split(sposs);
                    sFl = temp[0].Trim();
                    if (!sFl.Equals(""))
                    {
                        sqlCommand.Add(" and XLDYDJB_DYDJFL= :XLDYDJB_DYDJFL ");
                        sqlCommand.ParamByName("XLDYDJB_DYDJFL").Value = sFl;
                    }
                }
                else
                {
                    char[] sposs = { '|' };
                    string[] temp = sTempValue.Trim().Split(sposs);
                    sFl = temp[0].Trim();
                    string sConvertCode = temp[1].Trim();
                    sqlCommand.Add(" and XLXHB_CPYT=:XLXHB_CPYT ");
                    sqlCommand.ParamByName("XLXHB_CPYT").Value = sConvertCode;
                    if (!sFl.Equals(""))
                    {
                        sqlCommand.Add(" and XLDYDJB_DYDJFL=:XLDYDJB_DYDJFL ");
                        sqlCommand.ParamByName("XLDYDJB_DYDJFL").Value = sFl;
                    }
                }
                // Leaves are ordered by model code and then voltage sequence, both taken through
                // the left joins.
                sqlCommand.Add("order by XLXHB_XLXHBH,XLDYDJB_XH");
                DataSet dataSet1 = (DataSet)tDatabase.OpenDataSet(sqlCommand);

                for (int i1 = 0; i1 < dataSet1.Tables[0].Rows.Count; i1++)
                {
                    sValue = dataSet1.Tables[0].Rows[i1]["Value"].ToString().Trim();
                    sText = dataSet1.Tables[0].Rows[i1]["Text"].ToString().Trim();
                    gtTreeViewNode gtReadyNodeSon = TreeViewAddNode(gtReadyNode, sText, sValue, "", true, false, false);
                    if (strRadio.Equals(sValue))
                    {
                        gtReadyNodeSon.Selected = true;
                    }                
                }


            }
        }

        private void RefreshTreeByCPML(gtTreeViewNode curNode)
        {
            // The selection is kept the same way as in RefreshTree. The matching node is selected
            // again if a rebuilt node carries the same Value.
            string strRadio = "";
            if (curNode != null)
            {
                strRadio = curNode.Value;
            }
            Master.LeftTreeView.Nodes.Clear();
            gtTreeViewNode ReadyNode = null;
            ReadyNode = TreeViewAddNode(null, "产品目录", "root1", "", true, false, false);
            ReadyNode.Selected = true;
            ReadyNode.ChildNodes.Clear();

            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            gtTreeViewNode gtReadyNode = null;
            string sText = "";
            string sValue = "";
            string sCondtion = PageParam.GetRTrimString("BJDID");
            sqlCommand.Clear();
		// A row's effective catalog name is its own CPMLMC when non-blank. Otherwise it is catalog
		// C's name, reached through XLXSBJXHML, which prefers the row with the exact voltage (A)
		// over the blank-voltage row (B). D is any type-'Y' catalog whose comma list CPMLIDS holds
		// C's id; both sides are wrapped in commas, e.g. ",5,12," like "%,12,%". px sorts blank
		// names first.
		sqlCommand.Add(@"select  distinct case when isnull(XLXSBJDMX_CPMLMC,' ')=' ' then isnull(C.XLXSCPML_CPMLMC,' ') else isnull(XLXSBJDMX_CPMLMC,' ') end as CPMLMC,
                                        C.XLXSCPML_CPMLID as DYCPMLID,
                                        D.XLXSCPML_CPMLID as ZHCPMLID,D.XLXSCPML_CPMLMC as ZHCPMLMC,
                                        case when (case when isnull(XLXSBJDMX_CPMLMC,' ')=' ' then isnull(C.XLXSCPML_CPMLMC,' ') else isnull(XLXSBJDMX_CPMLMC,' ') end)=' ' then 1 else 2 end as px
                                        from XLXSBJDMX
                                        left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID=XLXSBJDMX_XLXHID and A.XLXSBJXHML_DYDJID=XLXSBJDMX_DYDJID
                                        left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID=XLXSBJDMX_XLXHID and B.XLXSBJXHML_DYDJID=' '
                                        left join XLXSCPML C on  XLXSCPML_CPMLID= (case when A.XLXSBJXHML_CPMLID is null then B.XLXSBJXHML_CPMLID else A.XLXSBJXHML_CPMLID end )
                                        left join XLXSCPML D on  D.XLXSCPML_CPMLLX='Y' and ','||D.XLXSCPML_CPMLIDS||',' like '%,'||C.XLXSCPML_CPMLID||',%'
                                        where  XLXSBJDMX_BJDID=:pBJDID
                                        order by px,ZHCPMLID desc,DYCPMLID,CPMLMC");
            sqlCommand.ParamByName("pBJDID").Value = sCondtion;
            DataSet dataSet = (DataSet)tDatabase.OpenDataSet(sqlCommand);
            // Holds the combination id of the last parent created. A new "ZH|" parent is added
            // only when the id changes, so rows of one combination must be adjacent, which the
            // ZHCPMLID sort key provides.
            string sParyNodeId = string.Empty;//上次父节点记录
            for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
            {

                // A blank effective name yields the single "<NULL>" node. QueryXHDYByCPMLMC treats
                // "<NULL>" as matching blank names, so the children are the unassigned
                // model/voltage pairs.
                if (string.IsNullOrEmpty(dataSet.Tables[0].Rows[i]["CPMLMC"].ToString().Trim()))//产品目录为空
                {
                    sValue = "<NULL>";
                    sText = "无产品目录";
                    gtReadyNode = TreeViewAddNode(ReadyNode, sText, sValue, "", true, false, false);
                    if (strRadio.Equals(sValue))
                    {
                        gtReadyNode.Selected = true;
                    }

                    DataSet dsSon = QueryXHDYByCPMLMC(sValue, sCondtion);
                    for (int i1 = 0; i1 < dsSon.Tables[0].Rows.Count; i1++)
                    {
                        sValue = dsSon.Tables[0].Rows[i1]["XLXHID"].ToString().Trim() + "#@#" + dsSon.Tables[0].Rows[i1]["DYDJID"].ToString().Trim();
                        sText = dsSon.Tables[0].Rows[i1]["XLXHID"].ToString().Trim() + " " + dsSon.Tables[0].Rows[i1]["DYDJID"].ToString().Trim();

                        gtTreeViewNode gtReadyNodeSon = TreeViewAddNode(gtReadyNode, sText, sValue, "", true, false, false);
                        if (strRadio.Equals(sValue))
                        {
                            gtReadyNodeSon.Selected = true;
                        }
                    }

                    continue;
                }
                // Rows with a combination become children of a "ZH|name" parent. GetCondition
                // expands such a parent into an IN list of its children's Values. A catalog listed
                // in two combinations appears under both parents with the same children.
                if (!string.IsNullOrEmpty(dataSet.Tables[0].Rows[i]["ZHCPMLID"].ToString().Trim()))//组合产品
                {
                    if (!dataSet.Tables[0].Rows[i]["ZHCPMLID"].ToString().Trim().Equals(sParyNodeId))//父ID不同增加父节点记录
                    {
                        sValue = "ZH" + "|" + dataSet.Tables[0].Rows[i]["ZHCPMLMC"].ToString().Trim();
                        sText = dataSet.Tables[0].Rows[i]["ZHCPMLMC"].ToString().Trim();
                        gtReadyNode = TreeViewAddNode(ReadyNode, sText, sValue, "", true, false, false);
                        if (strRadio.Equals(sValue))
                        {
                            gtReadyNode.Selected = true;
                        }
                        sParyNodeId = dataSet.Tables[0].Rows[i]["ZHCPMLID"].ToString().Trim();
                    }
                    // Catalog nodes use the catalog name as Value, not its id. Every filter built
                    // from them compares effective names.
                    sValue = dataSet.Tables[0].Rows[i]["CPMLMC"].ToString().Trim();
                    sText = dataSet.Tables[0].Rows[i]["CPMLMC"].ToString().Trim();
                    gtTreeViewNode gyReadyNodeCPML = TreeViewAddNode(gtReadyNode, sText, sValue, "", true, false, false);
                    if (strRadio.Equals(sValue))
                    {
                        gyReadyNodeCPML.Selected = true;
                    }

                    DataSet dsSon = QueryXHDYByCPMLMC(sValue, sCondtion);
                    for (int i1 = 0; i1 < dsSon.Tables[0].Rows.Count; i1++)
                    {
                        sValue = dsSon.Tables[0].Rows[i1]["XLXHID"].ToString().Trim() + "#@#" + dsSon.Tables[0].Rows[i1]["DYDJID"].ToString().Trim();
                        sText = dsSon.Tables[0].Rows[i1]["XLXHID"].ToString().Trim() + " " + dsSon.Tables[0].Rows[i1]["DYDJID"].ToString().Trim();

                        gtTreeViewNode gtReadyNodeSon = TreeViewAddNode(gyReadyNodeCPML, sText, sValue, "", true, false, false);
                        if (strRadio.Equals(sValue))
                        {
                            gtReadyNodeSon.Selected = true;
                        }
                    }
                }
                else  //产品目录本身
                {
                    sValue = dataSet.Tables[0].Rows[i]["CPMLMC"].ToString().Trim();
                    sText = dataSet.Tables[0].Rows[i]["CPMLMC"].ToString().Trim();
                   
                    // A catalog without a combination is added at the top level only if no node
                    // under the root already has that Value. This covers catalogs already placed
                    // under a combination row processed earlier in the sort order.
                    if (ReadyNode.FindChildNodeByValueFromAllLeaf(sValue) == null)//已作为组合产品子节点时不再加到顶层
                    {
                        gtReadyNode = TreeViewAddNode(ReadyNode, sText, sValue, "", true, false, false);
                        if (strRadio.Equals(sValue))
                        {
                            gtReadyNode.Selected = true;
                        }

                        DataSet dsSon = QueryXHDYByCPMLMC(sValue, sCondtion);
                        for (int i1 = 0; i1 < dsSon.Tables[0].Rows.Count; i1++)
                        {
                            sValue = dsSon.Tables[0].Rows[i1]["XLXHID"].ToString().Trim() + "#@#" + dsSon.Tables[0].Rows[i1]["DYDJID"].ToString().Trim();
                            sText = dsSon.Tables[0].Rows[i1]["XLXHID"].ToString().Trim() + " " + dsSon.Tables[0].Rows[i1]["DYDJID"].ToString().Trim();

                            gtTreeViewNode gtReadyNodeSon = TreeViewAddNode(gtReadyNode, sText, sValue, "", true, false, false);
                            if (strRadio.Equals(sValue))
                            {
                                gtReadyNodeSon.Selected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a flat list of the record's distinct BJCP texts. Values are "BJCP#*#text", or
        /// "BJCP#*#&lt;NULL&gt;" for blank. ProcessLeafNode needs the "BJCP" prefix, and
        /// GetCondition uses the part after "#*#". For example, text "X1 D2 G3" gives "BJCP#*#X1 D2
        /// G3".
        /// </summary>
        private void RefreshTreeByBJCP(gtTreeViewNode curNode)
        {
            string strRadio = "";
            if (curNode != null)
            {
                strRadio = curNode.Value;
            }
            Master.LeftTreeView.Nodes.Clear();
            gtTreeViewNode ReadyNode = null;
            ReadyNode = TreeViewAddNode(null, "报价产品", "root1", "", true, false, false);
            ReadyNode.Selected = true;
            ReadyNode.ChildNodes.Clear();

            string sDCPBJD = PageParam.GetRTrimString("BJDID");
            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            sqlCommand.Clear();
            sqlCommand.Add("select distinct isnull(XLXSBJDMX_BJCP,' ') as BJCP ");
            sqlCommand.Add("from XLXSBJDMX ");
            sqlCommand.Add("where XLXSBJDMX_BJDID = :pBJDID ");
            sqlCommand.Add("order by BJCP");
            sqlCommand.ParamByName("pBJDID").Value = sDCPBJD;
            DataSet dataSet = (DataSet)tDatabase.OpenDataSet(sqlCommand);
            for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
            {
                string sBJCP = dataSet.Tables[0].Rows[i]["BJCP"].ToString().Trim();

                string sText = string.IsNullOrEmpty(sBJCP) ? "未指定报价产品" : sBJCP;
                string sValue = string.IsNullOrEmpty(sBJCP) ? "BJCP#*#<NULL>" : "BJCP#*#" + sBJCP;
                gtTreeViewNode gtReadyNode = TreeViewAddNode(ReadyNode, sText, sValue, "", true, false, false);
                if (strRadio.Equals(sValue))
                {
                    gtReadyNode.Selected = true;
                }

            }
        }

        /// <summary>
        /// Returns the distinct model/voltage pairs of the record whose effective catalog name
        /// equals sValue; "&lt;NULL&gt;" selects blank names. The same name CASE expression appears
        /// in RefreshTreeByCPML and GetCondition, so changes must be copied to all three. The sort
        /// columns are selected because SELECT DISTINCT needs ORDER BY items in its select list.
        /// </summary>
        private DataSet QueryXHDYByCPMLMC(string sValue,string sBJDID)
        {
            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            sqlCommand.Clear();
            sqlCommand.Add(@"select distinct XLXSBJDMX_XLXHID as XLXHID,XLXSBJDMX_DYDJID as DYDJID,XLXHB_XLXHBH,XLDYDJB_XH
                                    from XLXSBJDMX 
                                    left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID
                                    left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID  
                                    left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID=XLXSBJDMX_XLXHID and A.XLXSBJXHML_DYDJID=XLXSBJDMX_DYDJID
                                    left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID=XLXSBJDMX_XLXHID and B.XLXSBJXHML_DYDJID=' '
                                    left join XLXSCPML  on  XLXSCPML_CPMLID= (case when A.XLXSBJXHML_CPMLID is null then B.XLXSBJXHML_CPMLID else A.XLXSBJXHML_CPMLID end )
                                    where XLXSBJDMX_BJDID=:pBJDID ");
            if(sValue=="<NULL>")
                sqlCommand.Add(" and (case when isnull(XLXSBJDMX_CPMLMC,' ')=' ' then isnull(XLXSCPML_CPMLMC,' ') else isnull(XLXSBJDMX_CPMLMC,' ') end) =' ' ");
            else
            {
                sqlCommand.Add(" and (case when isnull(XLXSBJDMX_CPMLMC,' ')=' ' then isnull(XLXSCPML_CPMLMC,' ') else isnull(XLXSBJDMX_CPMLMC,' ') end) =:pCPMLMC ");
                sqlCommand.ParamByName("pCPMLMC").Value = sValue.Trim();
            }
            sqlCommand.Add(" order by  XLXHB_XLXHBH,XLDYDJB_XH ");
            sqlCommand.ParamByName("pBJDID").Value = sBJDID;
            return (DataSet)tDatabase.OpenDataSet(sqlCommand);
        }

        /// <summary>
        /// Doubles single quotes so that a value can sit inside a '...' literal; for example O'B
        /// becomes O''B, and null gives "". Callers add the surrounding quotes themselves.
        /// </summary>
        private static string SqlQuote(string sValue)
        {
            return sValue == null ? "" : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Parses through CMISproConvert.StrToFloat and prints with the invariant culture, so the
        /// decimal point is always '.'. For example, 1234.5 prints as 1234.5, not 1234,5 under a
        /// comma culture. The result is a bare number and is placed in SQL without quotes.
        /// </summary>
        private static string SqlNumber(string sValue)
        {
            return CMISproConvert.StrToFloat(sValue).ToString(CultureInfo.InvariantCulture);
        }

        private string GetQuerySQL()
        {
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sSql = "";

            sSql = " select ";
            // XLBZID is returned as "id|type name", built from the detail row's XLBZID and the
            // joined XLBZ type name.
            sSql += " XLXSBJDMX_XLXHID as XLXHID, XLXSBJDMX_XLGGID as XLGGID, rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC)  as XLBZID,";
            sSql += " XLXSBJDMX_DYDJID as DYDJID,XLXSBJDMX_JLDW as JLDW,XLXSBJDMX_BJCP,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ,isnull(XLXSBJDMX_BJSDBZ,'N') as XLXSBJDMX_BJSDBZ,";
            sSql += " XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_TZQBJJE,XLXSBJDMX_TZBJJE,XLXSBJDMX_BJJE,XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_CLZL,XLXSBJDMX_BZ,XLXSBJDMX_WHRID,XLXSBJDMX_WHR,XLXSBJDMX_WHSJ,XLXSBJDMX_XH,XLXSBJDMX_XSSX, ";
            // XJBJCE is the limit price minus the quote, rounded to 8 places. InitGrid shows it as
            // a column, and the XJBJCEWF filter keeps rows where it is negative.
            sSql += " XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCBJCL,XLXSBJDMX_FBH,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,RoundFix(XLXSBJDMX_CPBJXJ-XLXSBJDMX_CPBJ,8)   as XJBJCE,";
            // The twenty factor values are aliased TZYZ_BJ01 to TZYZ_BJ20. InitGrid names each
            // factor column "TZYZ_" plus the id in BJDYZ, so a column only receives data when that
            // id is one of BJ01…BJ20.
            sSql += " XLXSBJDYZZ0_YZZ01 as TZYZ_BJ01,XLXSBJDYZZ0_YZZ02 as TZYZ_BJ02,XLXSBJDYZZ0_YZZ03 as TZYZ_BJ03,XLXSBJDYZZ0_YZZ04 as TZYZ_BJ04,XLXSBJDYZZ0_YZZ05 as TZYZ_BJ05, ";
            sSql += " XLXSBJDYZZ0_YZZ06 as TZYZ_BJ06,XLXSBJDYZZ0_YZZ07 as TZYZ_BJ07,XLXSBJDYZZ0_YZZ08 as TZYZ_BJ08,XLXSBJDYZZ0_YZZ09 as TZYZ_BJ09,XLXSBJDYZZ0_YZZ10 as TZYZ_BJ10, ";
            sSql += " XLXSBJDYZZ0_YZZ11 as TZYZ_BJ11,XLXSBJDYZZ0_YZZ12 as TZYZ_BJ12,XLXSBJDYZZ0_YZZ13 as TZYZ_BJ13,XLXSBJDYZZ0_YZZ14 as TZYZ_BJ14,XLXSBJDYZZ0_YZZ15 as TZYZ_BJ15, ";
            sSql += " XLXSBJDYZZ0_YZZ16 as TZYZ_BJ16,XLXSBJDYZZ0_YZZ17 as TZYZ_BJ17,XLXSBJDYZZ0_YZZ18 as TZYZ_BJ18,XLXSBJDYZZ0_YZZ19 as TZYZ_BJ19,XLXSBJDYZZ0_YZZ20 as TZYZ_BJ20 ";
            sSql += " from XLXSBJDMX ";
            // These joins supply columns that only GetCondition filters on: XLXHB for CPYT and the
            // spec rule, XLDYDJB for DYDJFL, and XLGGB for structure and cross-section. XLGGB is
            // reached through the replacement table and matched on the model's rule, or '0' when
            // that rule is null.
            sSql += " left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ";
            sSql += " left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=XLXSBJDMX_XH ";
            sSql += " left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID  ";
            sSql += " left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID  ";
            sSql += " left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID  ";
            sSql += " left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ";
            // The catalog joins exist only under ExistXSCPML, the same flag under which
            // GetCondition references XLXSCPML_CPMLMC. Each batch handler's V_BJDXH insert repeats
            // this join set and must change with it.
            if (XLBJDUtils.ExistXSCPML())
            {
                sSql += " left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ";
                sSql += " left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' '   ";
                sSql += " left join XLXSCPML  on  XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end )";
            }
            // BJDID is written inline through SqlQuote. Every further restriction is appended from
            // GetCondition.
            sSql += " where XLXSBJDMX_BJDID =  '" + SqlQuote(sBJDID) + "' ";

            sSql += GetCondition();
            // Grouping by every selected column collapses duplicates that one-to-many joins
            // create, such as two replacement or catalog matches, back into one row per detail
            // row.
            sSql += " group by  ";
            sSql += " XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLBZ_XLBZLXMC,XLXSBJDMX_DYDJID,XLXSBJDMX_JLDW,XLXSBJDMX_BJCP,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ,XLXSBJDMX_BJSDBZ, ";
            sSql += " XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_TZQBJJE,XLXSBJDMX_TZBJJE,XLXSBJDMX_BJJE,XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE, ";
            sSql += " XLXSBJDMX_CLZL,XLXSBJDMX_BZ,XLXSBJDMX_WHRID,XLXSBJDMX_WHR,XLXSBJDMX_WHSJ,XLXSBJDMX_XH,XLXSBJDMX_XSSX,XLXSBJDMX_FBH,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,  ";
            sSql += " XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCBJCL,XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05, ";
            sSql += " XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ";
            sSql += " XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15, ";
            sSql += " XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 ";
            // PageIndexChanging and Sorting cut the text at "order by", so this clause must stay
            // last and lowercase.
            sSql += " order by XLXSBJDMX_XSSX, XLXSBJDMX_XH ";

            return sSql;
        }

        private string GetCondition()
        {
            // Returns a fragment of "and" clauses for appending after the BJDID test, or "" when
            // nothing applies. Checked leaves take priority over the selected node; the
            // query-entity filters further down are appended in both cases.
            string sWhere = "";

            // Map of extra length units to scale factors, read on each call and used only by the
            // quantity bounds.
            Dictionary<string, double> dicLenJLDWTD = XLBJDUtils.GetLenJLDWTD();
            string sBJBRSql = GetCheckedNodeSQL();
            if (!sBJBRSql.Equals(""))
            {
                sWhere += sBJBRSql;
            }
            else if (CurSelectedNote != null)
            {
                // Leaf "model#@#voltage": "X1#@#D2" filters both values. "X1#@#" filters the model
                // only when ExistXSCPML is true; otherwise it requires a voltage equal to ''.
                // Regex.Split treats "#@#" literally, since none of those characters is special in
                // a pattern.
                if (CurSelectedNote.Value.Trim().Contains("#@#"))
                {
                    string[] value = Regex.Split(CurSelectedNote.Value.Trim(), "#@#", RegexOptions.IgnoreCase);
                    string sXLXHID = value[0].Trim();
                    if (value.Length > 1)
                    {
                        string sDYDJID = value[1].Trim();
                        if (!XLBJDUtils.ExistXSCPML() || !string.IsNullOrEmpty(sDYDJID))
                        {
                            sWhere += " and XLXSBJDMX_DYDJID  = '" + SqlQuote(sDYDJID) + "'";
                        }
                    }
                    sWhere += " and XLXSBJDMX_XLXHID = '" + SqlQuote(sXLXHID) + "'";
                }
                else if (CurSelectedNote.Value.Trim().Contains("#*#"))
                {
                    // BJCP leaf: the text after "#*#" must match exactly, and "<NULL>" selects
                    // blank or null BJCP.
                    string[] arrCPML = CurSelectedNote.Value.Trim().Split(new string[] { "#*#" }, StringSplitOptions.None);
                    if (arrCPML.Length > 1)
                    {
                        string sBJCP = arrCPML[1].Trim();
                        if (sBJCP == "<NULL>")
                        {
                            sWhere += " and isnull(XLXSBJDMX_BJCP,' ') = ' ' ";
                        }
                        else if (!string.IsNullOrEmpty(sBJCP))
                        {
                            sWhere += " and XLXSBJDMX_BJCP = '" + sBJCP.Replace("'", "''") + "' ";
                        }
                    }
                }
                else if (!CurSelectedNote.Value.Trim().Equals("root1"))
                {
                    // "root1" adds no filter. With XTBJCP "TRUE", any other Value without "#*#" is
                    // compared directly with BJCP, and "<NULL>" means blank.
                    if (CurQueryEntity.FieldByName("XTBJCP").Value.ToUpper().Trim().Equals("TRUE"))
                    {
                        string sNodeValue = CurSelectedNote.Value.Trim();
                        if (sNodeValue == "<NULL>")
                        {
                            sWhere += " and isnull(XLXSBJDMX_BJCP,' ') = ' ' ";
                        }
                        else
                            sWhere += " and XLXSBJDMX_BJCP = '" + SqlQuote(sNodeValue) + "' ";
                    }
                    else
                    {
                        // Catalog mode: "<NULL>" selects a blank effective name, "ZH|..." selects
                        // the names of the node's children, and any other Value is one exact name.
                        if (XLBJDUtils.ExistXSCPML())
                        {
                            string sNodeValue = CurSelectedNote.Value.Trim();

                            if (sNodeValue == "<NULL>")
                            {
                                sWhere += " and (case when isnull(XLXSBJDMX_CPMLMC,' ')=' ' then isnull(XLXSCPML_CPMLMC,' ') else isnull(XLXSBJDMX_CPMLMC,' ') end) =' ' ";
                            }
                            else if (sNodeValue.StartsWith("ZH|"))
                            {
                                // For a parent with children "CatA" and "CatB", this builds in
                                // ('CatA','CatB'), each child Value passed through SqlQuote.
                                string sWhitinValue = string.Empty;
                                for (int i = 0; i < CurSelectedNote.ChildNodes.Count; i++)
                                {
                                    sWhitinValue += "'" + SqlQuote(CurSelectedNote.ChildNodes[i].Value.Trim())+"',";
                                }
                                sWhitinValue = sWhitinValue.TrimEnd(',');
                                sWhere += "and (case when isnull(XLXSBJDMX_CPMLMC,' ')=' ' then isnull(XLXSCPML_CPMLMC,' ') else isnull(XLXSBJDMX_CPMLMC,' ') end) in ("+sWhitinValue+")";
                            }
                            else
                            {
                                sWhere += ("and (case when isnull(XLXSBJDMX_CPMLMC,' ')=' ' then isnull(XLXSCPML_CPMLMC,' ') else isnull(XLXSBJDMX_CPMLMC,' ') end) = '" + SqlQuote(sNodeValue) + "'");
                            }
                        }
                        else
                        {

                            // CPYT mode parses the Values that RefreshTree builds. The last branch
                            // reads temp[1], which exists for the "F|CPYT" and "|CPYT" formats.
                            string sYT = "";
                            string sDJDL = "";
                            string sNodeValue = CurSelectedNote.Value.Trim();

                            //sNodeValue = "" / xxx / <NULL>
                            if (sNodeValue.Equals("<NULL>"))
                            {
                                sWhere += " and isnull(XLXHB_CPYT,' ')=' '";
                            }
                            else if (sNodeValue.EndsWith("|<NULL>"))
                            {
                                sWhere += " and isnull(XLXHB_CPYT,' ')=' '";
                                char[] sposs = { '|' };
                                string[] temp = sNodeValue.Trim().Split(sposs);
                                sDJDL = temp[0].Trim();
                                if (!sDJDL.Equals(""))
                                {
                                    sWhere += " and XLDYDJB_DYDJFL= '" + SqlQuote(sDJDL) + "' ";
                                }
                            }
                            else
                            {
                                char[] sposs = { '|' };
                                string[] temp = sNodeValue.Trim().Split(sposs);
                                sDJDL = temp[0].Trim();
                                sYT = temp[1].Trim();
                                sWhere += " and XLXHB_CPYT= '" + SqlQuote(sYT) + "' ";
                                if (!sDJDL.Equals(""))
                                {
                                    sWhere += " and XLDYDJB_DYDJFL= '" + SqlQuote(sDJDL) + "' ";
                                }
                            }
                        }
                    }
                }
            }
      
            // The query-entity CPYT applies on top of any tree filter, so a tree node with another
            // CPYT then returns no rows.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("CPYT").Value.Trim()))
            {
                sWhere += " and " + CMISproDataBase.GetWhereEqual("XLXHB_CPYT", CurQueryEntity.FieldByName("CPYT").Value.Trim());
            }

            // Structure id is checked against XLGGB_XXJGID, available through the XLGGB join in
            // the main query.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("XLJGID").Value.Trim()))
            {
                sWhere += " and XLGGB_XXJGID = '" + SqlQuote(CurQueryEntity.FieldByName("XLJGID").Value.Trim()) + "' ";
            }

            // Lower cross-section bound. A DTJMZHID without '/' is converted to float directly.
            // One with '/' converts only the part before the first '/', so "25/4" compares as 25.
            // A blank bound or "0" disables it.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("ZJMS").Value.Trim())
                && !CurQueryEntity.FieldByName("ZJMS").Value.Trim().Equals("0"))
            {
                sWhere += " and ((charindex('/',XLGGB_DTJMZHID)<=0 ";
                sWhere += string.Format("and convert(float,XLGGB_DTJMZHID)>={0} ", SqlNumber(CurQueryEntity.FieldByName("ZJMS").Value.Trim()));
                sWhere += "       ) ";
                sWhere += "      or (charindex('/',XLGGB_DTJMZHID)>0 ";
                sWhere += string.Format("and convert(float,substring(XLGGB_DTJMZHID,0,charindex('/',XLGGB_DTJMZHID)))>={0} ", SqlNumber(CurQueryEntity.FieldByName("ZJMS").Value.Trim()));
                sWhere += "          ) ";
                sWhere += "     ) ";
            }

            // Upper bound, with the same two cases. Here the bound is written as a quoted literal
            // through SqlQuote rather than SqlNumber, so the database converts it.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("ZJMZ").Value.Trim())
                && !CurQueryEntity.FieldByName("ZJMZ").Value.Trim().Equals("0"))
            {
                sWhere += " and ((charindex('/',XLGGB_DTJMZHID)<=0 ";
                sWhere += string.Format("and convert(float,XLGGB_DTJMZHID)<='{0}' ", SqlQuote(CurQueryEntity.FieldByName("ZJMZ").Value.Trim()));
                sWhere += "       ) ";
                sWhere += "      or (charindex('/',XLGGB_DTJMZHID)>0 ";
                sWhere += string.Format("and convert(float,substring(XLGGB_DTJMZHID,0,charindex('/',XLGGB_DTJMZHID)))<='{0}' ", SqlQuote(CurQueryEntity.FieldByName("ZJMZ").Value.Trim()));
                sWhere += "          ) ";
                sWhere += "     ) ";
            }

            //开始/结束数量  
            if (XLBJDUtils.GetDefaultBJU003(GetOption(100860000, "BJU003")).Equals("M"))
            {
                // Quantity bounds compare the scaled quantity. In "M" mode, Km and 千米 count 1000,
                // units in dicLenJLDWTD count their factor, and other units count 1; e.g. 2 Km
                // against BJSLS 1500 gives 2000 ≥ 1500 and is kept. CASE takes its first match, so
                // a dictionary key equal to Km or 千米 never applies.
                if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJSLS").Value.Trim())
                && !CurQueryEntity.FieldByName("BJSLS").Value.Trim().Equals("0"))
                {
                    sWhere += " and (case when XLXSBJDMX_JLDW in ('Km','千米') then 1000.0 ";
                    foreach (string jldw in dicLenJLDWTD.Keys)
                    {
                        string key = jldw;
                        sWhere += string.Format(" when XLXSBJDMX_JLDW='{0}' then {1} ", SqlQuote(key), dicLenJLDWTD[key]);
                    }
                    sWhere += string.Format("  else 1.0 end)*XLXSBJDMX_BJSL >={0} ", SqlNumber(CurQueryEntity.FieldByName("BJSLS").Value.Trim()));
                }

                if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJSLZ").Value.Trim())
                    && !CurQueryEntity.FieldByName("BJSLZ").Value.Trim().Equals("0"))
                {
                    sWhere += " and (case when XLXSBJDMX_JLDW in ('Km','千米') then 1000.0 ";
                    foreach (string jldw in dicLenJLDWTD.Keys)
                    {
                        string key = jldw;
                        sWhere += string.Format(" when XLXSBJDMX_JLDW='{0}' then {1} ", SqlQuote(key), dicLenJLDWTD[key]);
                    }

                    sWhere += string.Format(" else 1.0 end)*XLXSBJDMX_BJSL <={0} ", SqlNumber(CurQueryEntity.FieldByName("BJSLZ").Value.Trim()));
                }
            }
            else
            { 
                // Other mode: M and 米 count 0.001, dictionary units 0.001 times their factor, and
                // other units 1. For example, 500 M against BJSLZ 1 gives 0.5 ≤ 1 and is kept.
                if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJSLS").Value.Trim())
                && !CurQueryEntity.FieldByName("BJSLS").Value.Trim().Equals("0"))
                {
                    sWhere += " and (case when XLXSBJDMX_JLDW in ('M','米') then 0.001 ";
                    foreach (string jldw in dicLenJLDWTD.Keys)
                    {
                        string key = jldw;
                        sWhere += string.Format(" when XLXSBJDMX_JLDW='{0}' then 0.001*{1} ", SqlQuote(key), dicLenJLDWTD[key]);
                    }
                    sWhere += string.Format(" else 1.0 end)*XLXSBJDMX_BJSL >={0} ", SqlNumber(CurQueryEntity.FieldByName("BJSLS").Value.Trim()));
                }

                if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJSLZ").Value.Trim())
                    && !CurQueryEntity.FieldByName("BJSLZ").Value.Trim().Equals("0"))
                {
                    sWhere += " and (case when XLXSBJDMX_JLDW in ('M','米') then 0.001 ";
                    foreach (string jldw in dicLenJLDWTD.Keys)
                    {
                        string key = jldw;
                        sWhere += string.Format(" when XLXSBJDMX_JLDW='{0}' then 0.001*{1} ", SqlQuote(key), dicLenJLDWTD[key]);
                    }

                    sWhere += string.Format(" else 1.0 end)*XLXSBJDMX_BJSL <={0} ", SqlNumber(CurQueryEntity.FieldByName("BJSLZ").Value.Trim()));
                }
            }

            // Amount range on BJJE. Each side is skipped when blank or "0", so a bound of exactly
            // zero cannot be set.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJJES").Value.Trim())
                && !CurQueryEntity.FieldByName("BJJES").Value.Trim().Equals("0"))
            {
                sWhere += string.Format(" and XLXSBJDMX_BJJE >={0} ", SqlNumber(CurQueryEntity.FieldByName("BJJES").Value.Trim()));
            }

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJJEZ").Value.Trim())
                && !CurQueryEntity.FieldByName("BJJEZ").Value.Trim().Equals("0"))
            {
                sWhere += string.Format(" and XLXSBJDMX_BJJE <={0} ", SqlNumber(CurQueryEntity.FieldByName("BJJEZ").Value.Trim()));
            }

            // The unit price range compares XLXSBJDMX_LSJGBBJ, not the JGBBJ column shown in the
            // grid.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("DJS").Value.Trim())
                && !CurQueryEntity.FieldByName("DJS").Value.Trim().Equals("0"))
            {
                sWhere += string.Format(" and XLXSBJDMX_LSJGBBJ >={0} ", SqlNumber(CurQueryEntity.FieldByName("DJS").Value.Trim()));
            }

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("DJZ").Value.Trim())
                && !CurQueryEntity.FieldByName("DJZ").Value.Trim().Equals("0"))
            {
                sWhere += string.Format(" and XLXSBJDMX_LSJGBBJ <={0} ", SqlNumber(CurQueryEntity.FieldByName("DJZ").Value.Trim()));
            }

            // Formula, spec and package filters go through CMISproDataBase.GetWhereEqual or LIKE.
            // The spec id match is a substring test written as '%value%'.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("JMBGS").Value.Trim()))
            {
                sWhere += "and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_JMBGS", CurQueryEntity.FieldByName("JMBGS").Value.Trim());
            }

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("XLGGID").Value.Trim()))
            {
                sWhere += " and XLXSBJDMX_XLGGID like '%" + SqlQuote(CurQueryEntity.FieldByName("XLGGID").Value.Trim()) + "%'";
            }

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BH").Value.Trim()))
            {
                sWhere += "and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_FBH", CurQueryEntity.FieldByName("BH").Value.Trim());
            }


            // Keeps only rows whose limit price lies below the quote, the same rows that show a
            // negative XJBJCE.
            if (CurQueryEntity.FieldByName("XJBJCEWF").Value.Trim().ToUpper().Equals("TRUE"))
                sWhere += " and (XLXSBJDMX_CPBJXJ-XLXSBJDMX_CPBJ)<0 ";
            return sWhere;
        }

        private void InitGrid(int iXSWS, string sBJDYZText)
        {

            // Without a factor list, no dynamic column is added and the three cost-column
            // visibility switches below are also skipped.
            if (sBJDYZText.Equals(""))
                return;

            // More than 12 columns is taken to mean the columns were already added, which keeps
            // repeated calls from duplicating them.
            if (grdContentGrid.Columns.Count > 12)
                return;

            //报价默认小数位数
            string sCPBJMRXSWS = PageParam.GetRTrimString("CPBJMRXSWS");

            //初始化列
            if (PageParam.GetRTrimString("XSBJDHQLJ").Equals("Y"))
                grdContentGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = true;
            else
                grdContentGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false;

            // Each page flag shows its column only for the exact value "Y". Any other value,
            // including empty, hides it.
            if (PageParam.GetRTrimString("XSLJ").Equals("Y"))
                grdContentGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = true;
            else
                grdContentGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;

            if (PageParam.GetRTrimString("XSJJ").Equals("Y"))
                grdContentGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = true;
            else
                grdContentGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = false;

            //按因子列表生成因子列

            string[] t = sBJDYZText.Split(',');
            string sDataField = "";
            string sHeaderText = "";
            int iWidth = 80;
            int iNumberDecimalPlace = iXSWS;
            bool bVisible = true;
            // BJDYZ is a comma-separated list of "id|label" entries. The id names the column
            // "TZYZ_"+id, and the suffix code in the label is rewritten for the header. An entry
            // without '|' makes the [1] index throw.
            for (int i = 0; i < t.Length; i++)
            {
                sDataField = "TZYZ_" + t[i].Split('|')[0].Trim();

                // With ConditionType "1", more codes are mapped, e.g. "Name(JJ)" becomes "Name(元)"
                // and "Name(MX)" becomes "Name". Otherwise "(JJ)" is dropped and "(MX)", "(DX)",
                // "(XX)" stay as written. "()" is always removed.
                if (XLBJDUtils.GetYZXXByYZID(t[i].Split('|')[0].Trim()).ConditionType == "1")
                {
                    sHeaderText = t[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").
                        Replace("(JJ)", "(元)").Replace("(KD)", "(%)").Replace("(MD)", "(%)").
                        Replace("(DD)", "(%)").Replace("(XX)", "(不参与调价)").Replace("(MX)", "").
                        Replace("(DX)", "").Replace("(SX)", "(%)").Replace("(MP)", "(%)");
                }
                else
                {
                    sHeaderText = t[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").
                        Replace("(JJ)", "").Replace("(KD)", "(%)").Replace("(MP)", "(%)");
                }

                // Width grows with the header length: under 8 characters gives 80 px, longer gives
                // length×10+20, so 10 characters give 120.
                iWidth = sHeaderText.Length < 8 ? 80 : sHeaderText.Length*10+20;

                // Precision is tested on the raw entry, not the rewritten header. Entries ending
                // "(MX)" or "(DX)" get 4 places and all others 2, so the iXSWS start value never
                // reaches factor columns.
                if (t[i].Trim().EndsWith("(MX)") || t[i].Trim().EndsWith("(DX)"))
                {
                    iNumberDecimalPlace = 4;
                }
                else
                {
                    iNumberDecimalPlace = 2;
                }
                bVisible = true;

                // Only entries ending "()" are hidden. Both inner branches set bVisible to true.
                if (!t[i].Trim().EndsWith("()"))
                {
                    if (t[i].Trim().EndsWith("(XX)"))
                    {
                        bVisible = true;
                    }
                    else
                    {
                        bVisible = true;
                    }
                }
                else
                {
                    bVisible = false;
                }
                // Each BoundField is appended to Columns, while its gtGridView_Column goes to
                // ColumnsEx index 0, so the two lists run in opposite orders. Lookups such as
                // FindColumnExByFieldName go by field name.
                AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);
            }

            sHeaderText = "调整前报价";
            sDataField = "XLXSBJDMX_TZQCPBJ";
            iWidth = 80;
            // Precision is the larger of CPBJMRXSWS and iXSWS; for example, 6 and 5 give 6.
            iNumberDecimalPlace = CMISproConvert.StrToInt(sCPBJMRXSWS) > iXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : iXSWS;
            bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            sHeaderText = "调整报价(%)";
            sDataField = "XLXSBJDMX_TZCPBJ";
            iWidth = 80;
            // The adjustment percentage keeps 6 places and shows only when XSTZJG is "Y", read raw
            // without trimming.
            iNumberDecimalPlace = 6;
            if (PageParam.GetRawString("XSTZJG").Equals("Y"))
                bVisible = true;
            else
                bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            sHeaderText = "报价";
            sDataField = "XLXSBJDMX_CPBJ";
            iWidth = 80;
            iNumberDecimalPlace = CMISproConvert.StrToInt(sCPBJMRXSWS) > iXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : iXSWS;
            bVisible = true;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            // The pre-adjustment amount and the adjustment amount share the XSTZJE flag, so both
            // show or both hide.
            sHeaderText = "报价金额";
            sDataField = "XLXSBJDMX_TZQBJJE";
            iWidth = 80;
            iNumberDecimalPlace = 2;
            if (PageParam.GetRawString("XSTZJE").Equals("Y"))
                bVisible = true;
            else
                bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            sHeaderText = "调整金额(元)";
            sDataField = "XLXSBJDMX_TZBJJE";
            iWidth = 80;
            iNumberDecimalPlace = 2;
            if (PageParam.GetRawString("XSTZJE").Equals("Y"))
                bVisible = true;
            else
                bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            // With XSTZJE "Y", the final amount is labelled as the adjusted amount. Otherwise it
            // takes the plain amount label, which the hidden pre-adjustment column also uses.
            if (PageParam.GetRawString("XSTZJE").Equals("Y"))
                sHeaderText = "调整后报价金额";
            else
                sHeaderText = "报价金额";
            sDataField = "XLXSBJDMX_BJJE";
            iWidth = 90;
            iNumberDecimalPlace = 2;
            bVisible = true;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            sHeaderText = "材料重量";
            sDataField = "XLXSBJDMX_CLZL";
            iWidth = 80;
            iNumberDecimalPlace = 3;
            bVisible = true;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            // The material and list-price difference-rate columns follow the XSLJJCL and XSJCL
            // flags. The list-price difference amount below is always hidden.
            sHeaderText = "料价价差率(%)";
            sDataField = "XLXSBJDMX_CLCBJCL";
            iWidth = 90;
            iNumberDecimalPlace = 2;
            if ( PageParam.GetRTrimString("XSLJJCL").Equals("Y"))
                bVisible = true;
            else
                bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            sHeaderText = "表价价差率(%)";
            sDataField = "XLXSBJDMX_JGBBJJCL";
            iWidth = 90;
            iNumberDecimalPlace = 2;
            if ( PageParam.GetRTrimString("XSJCL").Equals("Y"))
                bVisible = true;
            else
                bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            sHeaderText = "表价价差额";
            sDataField = "XLXSBJDMX_JGBBJJCE";
            iWidth = 80;
            iNumberDecimalPlace = 2;
            bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);


            //根据报价方案属性设置，控制某些列的显示

            if (!PageParam.GetRTrimString("BJFLID").Equals(""))
            {
                // Pricing-category columns: XSBHChecked adds the package number, and
                // XSCPBJXJChecked adds the four limit-price columns. The same check in
                // btnPLTJ_OnDropDown adds the limit-price menu item.
                if (XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID")).XSBHChecked())
                {
                    sHeaderText = "包号";
                    sDataField = "XLXSBJDMX_FBH";
                    iWidth = 100;
                    bVisible = true;
                    AddColumn(0, sDataField, sHeaderText, iWidth, bVisible);
                }
                if (XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID")).XSCPBJXJChecked())
                {
                    sHeaderText = "产品报价限价";
                    sDataField = "XLXSBJDMX_CPBJXJ";
                    iWidth = 80;
                    iNumberDecimalPlace = CMISproConvert.StrToInt(sCPBJMRXSWS) > iXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : iXSWS;
                    bVisible = true;
                    AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

                    sHeaderText = "报价限价扣点";
                    sDataField = "XLXSBJDMX_BJXJKD";
                    iWidth = 80;
                    iNumberDecimalPlace = 2;
                    bVisible = true;
                    AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

                    sHeaderText = "报价限价加价";
                    sDataField = "XLXSBJDMX_BJXJJJ";
                    iWidth = 80;
                    iNumberDecimalPlace = 6;
                    bVisible = true;
                    AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

                    // XJBJCE is the computed limit-minus-quote column produced by GetQuerySQL, not
                    // a stored field.
                    sHeaderText = "限价报价差额";
                    sDataField = "XJBJCE";
                    iWidth = 80;
                    iNumberDecimalPlace = 2;
                    bVisible = true;
                    AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);
                }

            }
            sHeaderText = "备注";
            sDataField = "XLXSBJDMX_BZ";
            iWidth = 200;
            bVisible = true;
            // Remark, maintainer and sequence columns use the five-argument overload: a plain
            // width, no precision, and edit type 0.
            AddColumn(0, sDataField, sHeaderText, iWidth, bVisible);
            sHeaderText = "报价锁定";
            sDataField = "XLXSBJDMX_BJSDBZ";
            iWidth = 80;
            bVisible = true;
            // The lock flag uses the four-argument overload, which gives it a lookup edit type.
            AddColumn(sDataField, sHeaderText, iWidth, bVisible);

            sHeaderText = "维护人工号";
            sDataField = "XLXSBJDMX_WHRID";
            iWidth = 70;
            bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iWidth, bVisible);

            sHeaderText = "维护人";
            sDataField = "XLXSBJDMX_WHR";
            iWidth = 72;
            bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iWidth, bVisible);

            sHeaderText = "维护时间";
            sDataField = "XLXSBJDMX_WHSJ";
            iWidth = 125;
            bVisible = false;
            // The date-time overload picks its own width, 125 for cdtDateTime, so iWidth set above
            // is not passed.
            AddColumn(0, sDataField, sHeaderText, TDateTimeEditKinds.cdtDateTime, bVisible);

            sHeaderText = "序号";
            sDataField = "XLXSBJDMX_XH";
            iWidth = 80;
            iNumberDecimalPlace = 0;
            bVisible = false;
            // The sequence column stays hidden with 0 decimals. The grid keys rows through
            // DataKeyNames, not through this column.
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);

            sHeaderText = "PX0";
            sDataField = "PX0";
            iWidth = 10;
            iNumberDecimalPlace = 0;
            bVisible = false;
            AddColumn(0, sDataField, sHeaderText, iNumberDecimalPlace, iWidth, bVisible);


        }

        private string GetCheckedNodeSQL()
        {
            // Collects "or (...)" pieces from checked leaves and wraps them as "and (1<>1 or (...)
            // or (...))". The false 1<>1 gives the first "or" a left operand without matching
            // anything extra. The result is "" when no leaf contributes.
            string sWhere = "";
            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            gtTreeViewNodeCollection nodes = CurMaster.LeftTreeView.Nodes;
            TraverseNodes(nodes,ref sWhere);
      
            if (sWhere.Equals(""))
                return sWhere;
            else
                return "and (1<>1 " + sWhere + " )";
        }

        private void TraverseNodes(gtTreeViewNodeCollection nodes, ref string sWhere)
        {
            // Depth-first walk. A node without children counts only when checked; any other node
            // is descended into. A checked parent therefore contributes only through its checked
            // leaves, and an unchecked leaf recurses harmlessly into its empty child list.
            foreach (gtTreeViewNode node in nodes)
            {
                if (node.ChildNodes.Count == 0 && node.Checked)
                {
                    ProcessLeafNode(node, ref sWhere);
                }
                else
                {
                    TraverseNodes(node.ChildNodes, ref sWhere);
                }
            }
        }

        private void ProcessLeafNode(gtTreeViewNode node, ref string sWhere)
        {
            // Only "model#@#voltage" and "BJCP#*#text" Values add SQL. Catalog names, "ZH|..." and
            // CPYT group Values add nothing, even when checked as leaves.
            if (node.Value.Trim().Contains("#@#"))
            {
                string[] value = Regex.Split(node.Value.Trim(), "#@#", RegexOptions.IgnoreCase);
                string sXLXHID = value[0].Trim();
                sWhere += "or ( ";
                if (value.Length > 1)
                {
                    string sDYDJID = value[1].Trim();
                    sWhere += " XLXSBJDMX_XLXHID = '" + SqlQuote(sXLXHID) + "'";
                    // With ExistXSCPML true and an empty voltage, only the model is matched, the
                    // same rule GetCondition applies to the selected node.
                    if (!XLBJDUtils.ExistXSCPML() || !string.IsNullOrEmpty(sDYDJID))
                    {
                        sWhere += " and XLXSBJDMX_DYDJID  = '" + SqlQuote(sDYDJID) + "'";
                    }
                }
                else
                {
                    sWhere += " XLXSBJDMX_XLXHID = '" + SqlQuote(sXLXHID) + "'";
                }
                sWhere += " )";
            }
            else if (node.Value.Trim().Contains("#*#"))
            {
                string[] arrCPML = node.Value.Trim().Split(new string[] { "#*#" }, StringSplitOptions.None);
                if (arrCPML.Length > 1)
                {
                    string sCPMLTYPE = arrCPML[0].Trim();
                    string sBJCP = arrCPML[1].Trim();
                    // Only the "BJCP" prefix is handled; a "#*#" Value with any other prefix adds
                    // nothing.
                    if (sCPMLTYPE == "BJCP")
                    {
                        sWhere += " or ( ";
                        if (sBJCP == "<NULL>")
                        {
                            sWhere += " isnull(XLXSBJDMX_BJCP,' ') = ' ' ";
                        }
                        else
                             sWhere += " XLXSBJDMX_BJCP = '" + sBJCP.Replace("'", "''") + "' ";
                        sWhere += " ) ";
                    }
                }
            }       
    
        }

        /// <summary>
        /// Appends a BoundField to Columns and inserts its gtGridView_Column at the given ColumnsEx
        /// index. The int width converts implicitly to a pixel Unit. Edit type 0, with hints shown.
        /// </summary>
        private void AddColumn(int index, string sDataField, string HeadText, int Width, bool fVisible)
        {
            BoundField newColumn;
            newColumn = new BoundField();
            newColumn.DataField = sDataField;
            newColumn.HeaderText = HeadText;
            newColumn.ItemStyle.Width = Width;
            newColumn.HeaderStyle.Width = Width;
            newColumn.Visible = fVisible;
            this.grdContentGrid.Columns.Add(newColumn);

            gtGridView_Column gtColumn = new gtGridView_Column();
            gtColumn.DataField = sDataField;
            gtColumn.EditType = 0;
            gtColumn.ShowHint = true;
            this.grdContentGrid.ColumnsEx.Insert(index, gtColumn); 
        }
        /// <summary>
        /// Numeric variant: right-aligned, editable, with the given decimal places on the
        /// gtGridView_Column.
        /// </summary>
        private void AddColumn(int index, string sDataField, string HeadText, int NumberDecimalPlace, int Width, bool IsVisible)
        {
            BoundField newColumn;
            newColumn = new BoundField();
            newColumn.DataField = sDataField;
            newColumn.HeaderText = HeadText;
            newColumn.ItemStyle.Width = Unit.Pixel(Width);
            newColumn.HeaderStyle.Width = Unit.Pixel(Width);
            newColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            newColumn.Visible = IsVisible;
            this.grdContentGrid.Columns.Add(newColumn);

            gtGridView_Column gtColumn = new gtGridView_Column();
            gtColumn.DataField = sDataField;
            gtColumn.EditType = TEditType.cetEdit;
            gtColumn.NumberDecimalPlace = NumberDecimalPlace;
            this.grdContentGrid.ColumnsEx.Insert(index, gtColumn);

        }

        /// <summary>
        /// Date-time variant: the width is 125 for cdtDateTime and 72 for other kinds. The kind is
        /// also stored on the column for its editor.
        /// </summary>
        private void AddColumn(int index,string sDataField, string HeadText, TDateTimeEditKinds DateTimeKind, bool fVisible)
        {
            BoundField newColumn;
            newColumn = new BoundField();
            newColumn.DataField = sDataField;
            newColumn.HeaderText = HeadText;
            newColumn.ItemStyle.Width = DateTimeKind == TDateTimeEditKinds.cdtDateTime ? 125 : 72;
            newColumn.HeaderStyle.Width = DateTimeKind == TDateTimeEditKinds.cdtDateTime ? 125 : 72;
            newColumn.Visible = fVisible;
            this.grdContentGrid.Columns.Add(newColumn);


            gtGridView_Column gtColumn = new gtGridView_Column();
            gtColumn.DataField = sDataField;
            gtColumn.EditType = TEditType.cetDateTime;
            gtColumn.DateTimeEditKins = DateTimeKind;
            this.grdContentGrid.ColumnsEx.Insert(index, gtColumn);
        }

        /// <summary>
        /// Variant without an index: it always inserts at ColumnsEx 0 and uses the lookup edit
        /// type.
        /// </summary>
        private void AddColumn(string sDataField, string HeadText, int Width, bool bVisible)
    {
        BoundField newColumn;
        newColumn = new BoundField();
            newColumn.DataField = sDataField;
            newColumn.HeaderText = HeadText;
            newColumn.ItemStyle.Width = Width;
            newColumn.HeaderStyle.Width = Width;
            newColumn.Visible = bVisible;
            this.grdContentGrid.Columns.Add(newColumn);


            gtGridView_Column gtColumn = new gtGridView_Column();
            gtColumn.DataField = sDataField;
            gtColumn.EditType = TEditType.cetLookupEdit;
            this.grdContentGrid.ColumnsEx.Insert(0, gtColumn);

        }
        protected void btnPLSCMX_Click(object sender, EventArgs e)
        {
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string BJFLID = PageParam.GetRTrimString("BJFLID");
            string sJCLLX = PageParam.GetRTrimString("JCLLX");
            string sLJJCLLX = PageParam.GetRTrimString("LJJCLLX");
            string sCPBJMRXSWS = PageParam.GetRTrimString("CPBJMRXSWS"); //报价默认小数位数
            string sChuli = System.Math.Pow(10, -1 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");
            string sZDXJJCLLX = PageParam.GetRTrimString("ZDXJJCLLX");
            string sJYF = PageParam.GetRTrimString("JYF");
            string sYFWLID = PageParam.GetRTrimString("YFWLID");
            string sBJHYF = PageParam.GetRTrimString("BJHYF");

            bool bAllMX = false;
            string sPLSZMX = "勾选明细";
            // With no checked row, the scope becomes every row matching GetCondition, and the
            // prompt text names that scope.
            if(!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
            {
                sPLSZMX = "所查明细";
                bAllMX = true;
            }

            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            string sBJDXHList = "";
            int iVID = 0;

            if (bAllMX)
            {
                DateTime tm = MISproUtils.GetServerTime();
                // iVID is one above the largest V_BJDXH_ID. Every later V_BJDXH filter and the
                // cleanup pair it with BJDID.
                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;

                // InitEntityByCondition runs before GetCondition is appended, in the same order as
                // the grid query paths.
                base.InitEntityByCondition();

                sqlCommand.Clear();
                // Copies the keys of every matching row into V_BJDXH, stamped with server time.
                // The join set mirrors GetQuerySQL so GetCondition's column references resolve,
                // and DISTINCT drops join duplicates.
                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                sqlCommand.Add(" from XLXSBJDMX ");
                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                if (XLBJDUtils.ExistXSCPML())
                {
                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                }

                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                sqlCommand.Add(GetCondition());
                sqlCommand.ParamByName("pID").Value = iVID;
                sqlCommand.ParamByName("pTime").Value = tm;
                sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                tDatabase.ExecSQL(sqlCommand);

            }
            else
            {
                if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
                {
                    return;
                }

                // CheckedRowIndexs is a comma list of grid row indexes, each mapped to its XH
                // through DataKeys. Blank and "0" keys are skipped; for example, "0,3" with keys
                // 15 and 22 gives "15,22".
                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                foreach (string sRowIndex in PK_KEY)
                {
                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                    {
                        sBJDXHList += sBJDXH + ",";
                    }
                }
                sBJDXHList = sBJDXHList.TrimEnd(',');
            }

            string sQD = "将删除" + sPLSZMX + "，是否继续？";
            Confirm.Register("IsQD", sQD);
            Confirm.ShowBtnText = TConfirm.cBtnText.btYesNoCancel;
            // A blank answer means the question has not been asked yet. The prompt is shown and
            // nothing is deleted on this pass; the answer arrives on a later request that runs
            // this handler again.
            if (Confirm.GetValue("IsQD").Trim().Equals(""))
            {
                Confirm.Ask("IsQD");
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
            {
                Confirm.Clear();
                // On "N", the stored answer is cleared and this pass's V_BJDXH rows are removed,
                // leaving the detail data untouched.
                if (iVID > 0)
                {
                    sqlCommand.Clear();
                    sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                    sqlCommand.ParamByName("pVID").Value = iVID;
                    sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                    tDatabase.ExecSQL(sqlCommand);
                }
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
            {
                Confirm.Clear();

                // On "Y", the detail rows go first, then five child tables keyed by XH or BJDXH,
                // each limited by the key list or by V_BJDXH. The child deletes can follow the
                // detail delete because they filter through V_BJDXH, not XLXSBJDMX. With neither a
                // list nor an iVID, only the BJDID condition remains.
                sqlCommand.Clear();
                sqlCommand.Add(" delete from XLXSBJDMX where XLXSBJDMX_BJDID = :pBJDID ");
                if (!sBJDXHList.Equals(""))
                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                if (iVID > 0)
                {
                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                    sqlCommand.ParamByName("pID").Value = iVID;
                }
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);

                sqlCommand.Clear();
                sqlCommand.Add(" delete from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID = :pBJDID ");
                if (!sBJDXHList.Equals(""))
                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDYZZ0_XH", sBJDXHList));
                if (iVID > 0)
                {
                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDYZZ0_BJDID and V_BJDXH_BJDXH = XLXSBJDYZZ0_XH) ");
                    sqlCommand.ParamByName("pID").Value = iVID;
                }
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);

                sqlCommand.Clear();
                sqlCommand.Add(" delete from XLXSBJDJJYZ where XLXSBJDJJYZ_BJDID = :pBJDID ");
                if (!sBJDXHList.Equals(""))
                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDJJYZ_XH", sBJDXHList));
                if (iVID > 0)
                {
                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDJJYZ_BJDID and V_BJDXH_BJDXH = XLXSBJDJJYZ_XH) ");
                    sqlCommand.ParamByName("pID").Value = iVID;
                }
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);

                sqlCommand.Clear();
                sqlCommand.Add(" delete from XLXSBJDMXFD where XLXSBJDMXFD_BJDID = :pBJDID ");
                if (!sBJDXHList.Equals(""))
                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMXFD_BJDXH", sBJDXHList));
                if (iVID > 0)
                {
                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMXFD_BJDID and V_BJDXH_BJDXH = XLXSBJDMXFD_BJDXH) ");
                    sqlCommand.ParamByName("pID").Value = iVID;
                }
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);

                sqlCommand.Clear();
                sqlCommand.Add(" delete from XLXSBJDMXZP where XLXSBJDMXZP_BJDID = :pBJDID ");
                if (!sBJDXHList.Equals(""))
                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMXZP_BJDXH", sBJDXHList));
                if (iVID > 0)
                {
                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMXZP_BJDID and V_BJDXH_BJDXH = XLXSBJDMXZP_BJDXH) ");
                    sqlCommand.ParamByName("pID").Value = iVID;
                }
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);

                sqlCommand.Clear();
                sqlCommand.Add(" delete from XLXSBJDGYJD where XLXSBJDGYJD_BJDID = :pBJDID ");
                if (!sBJDXHList.Equals(""))
                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDGYJD_BJDXH", sBJDXHList));
                if (iVID > 0)
                {
                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDGYJD_BJDID and V_BJDXH_BJDXH = XLXSBJDGYJD_BJDXH) ");
                    sqlCommand.ParamByName("pID").Value = iVID;
                }
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);

                // After the deletes, XLBJDUtils.UpdateXLXSBJD is called with the rate-type,
                // freight and related page parameters, with two fixed empty strings in between.
                XLBJDUtils.UpdateXLXSBJD(tDatabase, sqlCommand, sBJDID, sJCLLX, sLJJCLLX,
                    sZDXJJCLLX, sJYF, "", "", sYFWLID, sBJHYF);

                // V_BJDXH rows are removed last, after every statement that filtered through them
                // has run.
                if (iVID > 0)
                {
                    sqlCommand.Clear();
                    sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                    sqlCommand.ParamByName("pVID").Value = iVID;
                    sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                    tDatabase.ExecSQL(sqlCommand);
                }

                // The grid reloads through the paging path so the deleted rows disappear, and the
                // form area is refreshed.
                moduleGV_PageIndexChanging(null, null);
                FormAreaUpdate();
            }
        }
        /// <summary>
        /// 点击显示菜单事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnPLTJ_OnDropDown(object sender, EventArgs e)
        {
            // The menu is rebuilt on every drop-down. Node ids are the strings
            // btnPLTJ_MenuItemClick branches on, and a third constructor argument names the parent
            // id. The lock group is always present.
            btnPLTJ.Nodes.Clear();
            btnPLTJ.Nodes.Add(new gtTreeNode("BJSD", "报价锁定"));
            btnPLTJ.Nodes.Add(new gtTreeNode("BJSD-SD", "锁定", "BJSD"));
            btnPLTJ.Nodes.Add(new gtTreeNode("BJSD-JS", "解锁", "BJSD"));

            // The raise and lower items appear only when the option list contains the code wrapped
            // in commas, e.g. ",BJSF,BJXF,".
            string sPLTJKXX = XLBJDUtils.GetPLTJKXX();
            if (sPLTJKXX.Contains(",BJXF,"))
                btnPLTJ.Nodes.Add(new gtTreeNode("BJXF", "报价下浮%"));
            if (sPLTJKXX.Contains(",BJSF,"))
                btnPLTJ.Nodes.Add(new gtTreeNode("BJSF", "报价上浮%"));

            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            string YZList = PageParam.GetRTrimString("YZWPIDList"); //允许修改因子列表
            string readOnlyYZList = PageParam.GetRTrimString("ReadOnlyYZ"); //不允许修改因子列表
            string ZDWPIDList = PageParam.GetRTrimString("ZDWPIDList"); //只读因子列表
            string WPID = PageParam.GetRTrimString("WPID");//当前行物品id
            string[] arrreadOnlyYZ = readOnlyYZList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] ZDWPIDListYZ = ZDWPIDList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(sBJFLID);
            // A formula item appears when the category has a SimplifiedReportUserId. Its label is
            // SimplifiedReportCode when set, or the fixed default.
            if(!tBJFLXX.SimplifiedReportUserId.Equals(""))
            {
                string jmbgsmc = "截面比公式";
                if (!string.IsNullOrEmpty(tBJFLXX.SimplifiedReportCode.Trim()))
                    jmbgsmc = tBJFLXX.SimplifiedReportCode.Trim();
                btnPLTJ.Nodes.Add(new gtTreeNode("JMBGS", jmbgsmc));
            }

            //料价价差率
            TDatabase tDatabaseLJJ = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommandLJJ = new SqlBuilder(tDatabaseLJJ);
            DataSet dataSetLJJ = null;
            sqlCommandLJJ.Clear();
            // The material-rate item appears only when the active category row (TYBZ not 'Y') has
            // a non-blank LJJCLLX.
            sqlCommandLJJ.Add("select XLXSBJFL_LJJCLLX from XLXSBJFL where XLXSBJFL_BJFLID = :pBJFLID  and ISNULL(XLXSBJFL_TYBZ,'N') <>'Y' ");
            sqlCommandLJJ.ParamByName("pBJFLID").Value = sBJFLID;
            dataSetLJJ = (DataSet)tDatabaseLJJ.OpenDataSet(sqlCommandLJJ);
            if (dataSetLJJ != null && dataSetLJJ.Tables.Count > 0 && dataSetLJJ.Tables[0].Rows.Count > 0)
            {
                if (!dataSetLJJ.Tables[0].Rows[0][0].ToString().Trim().Equals(""))
                {
                    btnPLTJ.Nodes.Add(new gtTreeNode("LJJCLLX", "料价价差率%"));
                }
            }


            //产品报价限价
            if (XLBJDUtils.GetBJFLXX(sBJFLID).XSCPBJXJChecked())
                btnPLTJ.Nodes.Add(new gtTreeNode("BJXJ", "产品报价限价"));


            //材料用量比例
            if (XLBJDUtils.GetBJFLXX(sBJFLID).InvestProfitRatio.Equals("Y"))
            {
                // The limit-price and ratio items follow the category flags XSCPBJXJChecked and
                // InvestProfitRatio "Y"; each call to GetBJFLXX is made separately.
                btnPLTJ.Nodes.Add(new gtTreeNode("CLYLBL", "材料用量比例"));
            }

           
            //读取报价方案中可维护的因子
            sqlCommandLJJ.Clear();
            sqlCommandLJJ.Add("select XLXSBJFLYZ_YZID,XLXSTZYZ_YZMC,XLXSTZYZ_JJFS,XLXSTZYZ_TJYS, ");
            // SY is 1 for factors with blank TJYS or BCYTJ 'Y', and 2 otherwise. It sorts the menu
            // and decides below whether a factor gets the range layout.
            sqlCommandLJJ.Add(" case when (XLXSTZYZ_TJYS=' ' or isnull(XLXSTZYZ_BCYTJ,'N') = 'Y' ) then 1 else 2 end as SY");
            sqlCommandLJJ.Add("   from XLXSBJFLYZ");
            sqlCommandLJJ.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=XLXSBJFLYZ_YZID");
            sqlCommandLJJ.Add(" where XLXSBJFLYZ_BJFLID=:pBJFLID");
            //加上只展示不允许修改因子的条件
            sqlCommandLJJ.Add(" and (isnull(XLXSTZYZ_YZZZD, 'N')='N' or    ");
            // Factors flagged YZZZD 'Y' are listed only when their ZDWPIDLIST is non-blank and
            // lacks the current WPID. :pCurWPID is "%,WPID,%" matched against ",list,", so list
            // "A,B" with WPID "B" gives ",A,B," like "%,B,%" and the factor is excluded.
            sqlCommandLJJ.Add("                       ( isnull(XLXSTZYZ_YZZZD, 'N')='Y' and isnull(XLXSTZYZ_ZDWPIDLIST,' ')<>' ' and ','||rtrim(isnull(XLXSTZYZ_ZDWPIDLIST,' '))||',' not like :pCurWPID )  ");
            sqlCommandLJJ.Add("       )   ");
            sqlCommandLJJ.Add(" order by SY,XLXSTZYZ_XSXH,XLXSTZYZ_YZID");
            sqlCommandLJJ.ParamByName("pBJFLID").Value = sBJFLID;
            sqlCommandLJJ.ParamByName("pCurWPID").Value = "%," + WPID + ",%";
            dataSetLJJ = (DataSet)tDatabaseLJJ.OpenDataSet(sqlCommandLJJ);
            for (int i = 0; i < dataSetLJJ.Tables[0].Rows.Count; i++)
            {
                string sYZID = dataSetLJJ.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim();
                string sYZMC = dataSetLJJ.Tables[0].Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim();
                string sJJFS = dataSetLJJ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                string sTJYSXS = dataSetLJJ.Tables[0].Rows[i]["SY"].ToString().Trim();
                string sTJYS = dataSetLJJ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim();
                string sMenuValue = sYZID;

                // Three existence queries run per factor. A factor registered in XLXSTZYZ under
                // any of the three given TJMDID values is left out of the menu.
                bool isWPYZ = false;
                //过滤掉物品因子
                if (CMISproDataBase.ExistsRecord("DBERP",
                    string.Format("select 1 from XLXSTZYZ where XLXSTZYZ_TJMDID = 100860071 and XLXSTZYZ_YZID = '{0}' and XLXSTZYZ_MXBH='BJD'", SqlQuote(sYZID))))
                {
                    isWPYZ = true;
                }

                if (isWPYZ)
                    continue;

                //判断是否是需要过滤的因子
                bool isJNLXS = false;
                if (CMISproDataBase.ExistsRecord("DBERP",
                          string.Format("select 1 from XLXSTZYZ where XLXSTZYZ_TJMDID = 100860080 and XLXSTZYZ_YZID = '{0}' and XLXSTZYZ_MXBH='BJD'", SqlQuote(sYZID))))
                {
                    isJNLXS = true;
                }

                if (isJNLXS)
                    continue;

                //过滤掉直径公式用的中继数
                bool isZBJS = false;
                if (CMISproDataBase.ExistsRecord("DBERP",
                      string.Format("select 1 from XLXSTZYZ where XLXSTZYZ_TJMDID = 102585000 and XLXSTZYZ_YZID = '{0}' and XLXSTZYZ_MXBH='BJD'", SqlQuote(sYZID))))
                {
                    isZBJS = true;
                }

                if (isZBJS)
                    continue;


                // The label gets "(%)" for JD, KD, SX, DD and MD, and "(元)" for JJ only when the
                // factor's ConditionType is "1".
                string menuText = sYZMC;
                if (sJJFS.Equals("JD") || sJJFS.Equals("KD") 
                    || sJJFS.Equals("SX") || sJJFS.Equals("DD") || sJJFS.Equals("MD"))
                { menuText = menuText + "(%)"; }
                    
                else if (sJJFS.Equals("JJ"))
                {
                    if (XLBJDUtils.GetYZXXByYZID(sYZID).ConditionType == "1")
                        menuText = menuText + "(元)";
                }

                // Range factor (SY 2, TJYS not "C"): a "Root|id" parent, a reset child
                // "CZ|id|label|TJYS" when TJYS is set, and a clear child "CL"+id. MenuItemClick
                // detects clearing by the "CLBJ" prefix, so the clear child is recognised only for
                // ids that start with "BJ".
                if (sTJYSXS.Equals("2") && !sTJYS.Equals("C"))    //范围因子
                {
                    //父节点
                    btnPLTJ.Nodes.Add(new gtTreeNode("Root|" + sYZID, menuText));
                    //重置范围因子
                    if (!string.IsNullOrEmpty(sTJYS))
                    {
                        btnPLTJ.Nodes.Add(new gtTreeNode("CZ|" + sYZID + "|" + menuText+"|" + sTJYS, "重置",
                            "Root|" + sYZID));
                    }
                    //清空范围因子
                    sMenuValue = "CL" + sMenuValue;
                    btnPLTJ.Nodes.Add(new gtTreeNode(sMenuValue, "清空", "Root|" + sYZID));
                }
                else if (sTJYS.Equals("C"))
                {
                    // For TJYS "C", the user gets a single "BJD_"+id item when CheckModule passes.
                    // Without that right, SY 2 factors get the range layout and SY 1 factors get
                    // no item.
                    if (CheckModule("100860072"))
                    {
                        sMenuValue = "BJD_" + sMenuValue;
                        btnPLTJ.Nodes.Add(new gtTreeNode(sMenuValue, menuText));
                    }
                    else   //没有单价模块权限时，范围因子也必须要有的               
                    {
                        if (dataSetLJJ.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("2"))
                        {
                            //父节点
                            btnPLTJ.Nodes.Add(new gtTreeNode("Root|" + sYZID, menuText));
                            //重置范围因子
                            if (!string.IsNullOrEmpty(sTJYS))
                            {
                                btnPLTJ.Nodes.Add(new gtTreeNode("CZ|" + sYZID + "|" + menuText + "|" + sTJYS, "重置",
                                    "Root|" + sYZID));
                            }
                            //清空范围因子
                            sMenuValue = "CL" + sMenuValue;
                            btnPLTJ.Nodes.Add(new gtTreeNode(sMenuValue, "清空", "Root|" + sYZID));
                        }
                    }
                }
                else
                {
                    // Any remaining factor is a single leaf whose id is the factor id itself.
                    btnPLTJ.Nodes.Add(new gtTreeNode(sYZID, menuText));
                }
            }
            MenuAreaUpdate();
        }

    /// <summary>
    /// 菜单点击事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ItemIndex"></param>
    protected void btnPLTJ_MenuItemClick(object sender, string ItemIndex)
    {

        //未勾选时按所查明细处理
        string itemName = ItemIndex;
        // The scope is fixed at click time: "C" without checked rows, "N" with them. It is passed
        // to the dialog page and read back by the refresh handlers.
        if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
            txtPLSZAll.Value = "C";
        else
            txtPLSZAll.Value = "N";

        txtPLSZYZList.Value = "";

        string sBJFLID = PageParam.GetRTrimString("BJFLID");
        string sBJDID = PageParam.GetRTrimString("BJDID");

        //通过报价方案ID取方案信息
        PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(sBJFLID);


        TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
        SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
        sqlCommand.Clear();
        // Formula item: reads the factor's defaults and opens the factor dialog in formula mode.
        // If no XLXSTZYZ row exists for the id, nothing opens.
        if (itemName.Equals("JMBGS"))
        {
            //通过截面比公式ID 得到截面比公式的默认因子值
            sqlCommand.Clear();
            // Default, minimum and maximum come from XLXSBJDYZZ through the factor's JGBID. The
            // left join yields empty strings when no value row exists.
            sqlCommand.Add("select XLXSBJDYZZ_YZZ,XLXSBJDYZZ_MINC,XLXSBJDYZZ_MAXC,XLXSTZYZ_YZMC,XLXSTZYZ_MRTJFW,XLXSTZYZ_JJFS,XLXSTZYZ_TJYS,isnull(XLXSTZYZ_BCYTJ,'N') as XLXSTZYZ_BCYTJ from XLXSTZYZ");
            sqlCommand.Add(" left join XLXSBJDYZZ on XLXSBJDYZZ_JGBID=XLXSTZYZ_JGBID and XLXSBJDYZZ_YZID=XLXSTZYZ_YZID");
            sqlCommand.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID ");
            sqlCommand.ParamByName("pYZID").Value = tBJFLXX.SimplifiedReportUserId;
            DataSet dataSetYZXX = (DataSet)tDatabase.OpenDataSet(sqlCommand);
            if (dataSetYZXX.Tables[0].Rows.Count > 0)
            {
                string sMenuName = "截面比公式";
                if (!string.IsNullOrEmpty(tBJFLXX.SimplifiedReportCode.Trim()))
                    sMenuName = tBJFLXX.SimplifiedReportCode.Trim();
                string sDefYZZ = dataSetYZXX.Tables[0].Rows[0]["XLXSBJDYZZ_YZZ"].ToString().Trim();
                string sMinYZZ = dataSetYZXX.Tables[0].Rows[0]["XLXSBJDYZZ_MINC"].ToString().Trim();
                string sMaxYZZ = dataSetYZXX.Tables[0].Rows[0]["XLXSBJDYZZ_MAXC"].ToString().Trim();
                string sTJYS = dataSetYZXX.Tables[0].Rows[0]["XLXSTZYZ_TJYS"].ToString().Trim();
                string sBCYTJ = dataSetYZXX.Tables[0].Rows[0]["XLXSTZYZ_BCYTJ"].ToString().Trim();

                //打开截面比公式的菜单
                TPageParams Params = new TPageParams();
                Params.UrlPath = "../Components/N_XLXSBJ/XLBJD_MX_YZInfo.aspx";
                Params.AddString("JMBGS", "Y");
                Params.AddString("YZID", tBJFLXX.SimplifiedReportUserId);
                Params.AddString("DefYZZ", sDefYZZ);
                Params.AddString("MinYZZ", sMinYZZ);
                Params.AddString("MaxYZZ", sMaxYZZ);
                Params.AddString("YZMC", sMenuName);
                Params.AddString("JJFS", dataSetYZXX.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim());
                Params.AddString("JGBBJBM", tBJFLXX.PriceBookQuoteCode);
                Params.AddString("MRTJFW", dataSetYZXX.Tables[0].Rows[0]["XLXSTZYZ_MRTJFW"].ToString().Trim());
                Params.AddString("PLSZAll", txtPLSZAll.Value);
                Params.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                Params.AddString("txtPLSZJMBGSCID", txtJMBGS.ClientID);
                Params.AddString("txtPLSZYZListCID", txtPLSZYZList.ClientID);
                Params.AddString("btnRefreshCID", btnRefresh.ClientID);
                OpenDialog(Params);
            }
        }
        else if (itemName.Equals("BJXJ")||itemName.Equals("BJXF") || itemName.Equals("BJSF") || itemName.Equals("LJJCLLX"))
        {
            TPageParams Params = new TPageParams();
            Params.UrlPath = "../Components/N_XLXSBJ/XLBJD_MX_YZInfo.aspx";

            if (itemName.Equals("BJSF"))
            {
                Params.Title = "报价上浮%";
                Params.AddString("TZBZ", "BJSF");
                Params.AddString("PLSZAll", txtPLSZAll.Value);
                Params.AddString("txtBJSFCID", txtBJSF.ClientID);
                Params.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                Params.AddString("btnRefreshBJSF", btnRefreshBJSF.ClientID);
            }
            else if (itemName.Equals("BJXF"))
            {
                Params.Title = "报价下浮%";
                Params.AddString("TZBZ", "BJXF");
                Params.AddString("PLSZAll", txtPLSZAll.Value);
                Params.AddString("txtBJXFCID", txtBJXF.ClientID);
                Params.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                Params.AddString("btnRefreshBJXF", btnRefreshBJXF.ClientID);
            }
            else if (itemName.Equals("LJJCLLX"))
            {
                Params.Title = "料价价差率%";
                Params.AddString("TZBZ", "LJJCLLX");
                Params.AddString("BJFLID", sBJFLID);
                Params.AddString("PLSZAll", txtPLSZAll.Value);
                Params.AddString("txtTZZCID", txtTZZ.ClientID);
                Params.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                Params.AddString("btnRefreshLJJCL", btnRefreshLJJCL.ClientID);
            }
            else if (itemName.Equals("BJXJ") )
            {
                Params.Title = "产品报价限价";
                Params.AddString("TZBZ", "BJXJ");
                Params.AddString("BJFLID", sBJFLID);
                Params.AddString("PLSZAll", txtPLSZAll.Value);
                Params.AddString("txtTZZCID", txtTZZ.ClientID);
                Params.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                Params.AddString("btnRefreshBJXJ", btnRefreshBJXJ.ClientID);
            }
            Params.AddString("FromXHDYSX", "Y");
            OpenDialog(Params);
        }

        else if (itemName.StartsWith("CLBJ"))
            {
                //清空范围因子值
                sqlCommand.Clear();
                // Clearing: "CLBJ07" becomes "BJ07" here and then column XLXSBJDYZZ0_YZZ07 in the
                // update. Replace removes every "CL" in the id, not only the prefix.
                itemName = itemName.Replace("CL", "");
                AdjustmentRuleInfo tTZYZXX = XLBJDUtils.GetYZXXByYZID(itemName);
                // An empty RuleId means the factor no longer exists; the user is told to reopen
                // the page.
                if (!string.IsNullOrEmpty(tTZYZXX.RuleId))
                {
                    string sYZMC = tTZYZXX.RuleName.Trim();
                    string sJJFS = tTZYZXX.SettleMode.Trim();
                    if (sJJFS.Equals("JD") || sJJFS.Equals("KD") || sJJFS.Equals("DD") || sJJFS.Equals("MD"))
                        sYZMC = sYZMC + "(%)";
                    else if (sJJFS.Equals("JJ"))
                        sYZMC = sYZMC + "(元)";
                    Confirm.Register("IsQD", "即将清空当前记录所有明细的【" + sYZMC + "】是否继续？");
                    Confirm.ShowBtnText = TConfirm.cBtnText.btYesNoCancel;
                    // A blank answer asks and stops. "N" clears and stops. Any other stored answer
                    // proceeds, clearing a stored "Y" first.
                    if (Confirm.GetValue("IsQD").Trim().Equals(""))
                    {
                        Confirm.Ask("IsQD");
                    }
                    else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                    {
                        Confirm.Clear();
                    }
                    else
                    {
                        if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                        {
                            Confirm.Clear();
                        }
                        sqlCommand.Clear();
                        // Sets the factor to 0 on every detail row of the record, whatever rows
                        // are checked or filtered. CalcAfterBJDYZZChange then recomputes and
                        // reports through sMsg.
                        sqlCommand.Add("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ" + itemName.Replace("BJ", "") + " = 0 where XLXSBJDYZZ0_BJDID =:pBJDID ");
                        sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                        tDatabase.ExecSQL(sqlCommand);
                        string sMsg = "";
                        XLBJDCalcUtils.CalcAfterBJDYZZChange(tDatabase, sqlCommand, sBJDID, 1, "", false, false, false, "", DateTime.MinValue,
                            GetOption(100860000, "BJU002"),
                            GetOption(100860000, "BJU003"),
                            tSession.UserId,
                            tSession.UserName, ref sMsg);
                        if (sMsg.Equals(""))
                            ShowMessage("更新完成！");
                        else
                            ShowMessage("更新失败！" + sMsg);
                        moduleGV_PageIndexChanging(null, null);
                        FormAreaUpdate();
                    }
                }
                else
                {
                    ShowMessage("所选调价因子记录已不存在，请关闭页面后重试！");
                }
            }
            else
            {
                // Reset item "CZ|id|label|TJYS": part 2 names the factor in the prompt. The
                // dictionary key "sTJYSList"+TJYS maps to the id, so "CZ|BJ07|Name(%)|T" gives
                // "sTJYSListT" → "BJ07".
                if (itemName.StartsWith("CZ"))
                {
                    //重置符合条件的因子值
                    string sQD = string.Format("即将重置当前记录所有明细的【{0}】,是否继续？", itemName.Split('|')[2]);
                    Confirm.Register("IsQD", sQD);
                    Confirm.ShowBtnText = TConfirm.cBtnText.btYesNoCancel;
                    if (Confirm.GetValue("IsQD").Trim().Equals(""))
                    {
                        Confirm.Ask("IsQD");
                    }
                    else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                    {
                        Confirm.Clear();
                    }
                    else
                    {
                        if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                        {
                            Confirm.Clear();
                        }
                        Dictionary<string, string> dicBJDYZZ = new Dictionary<string, string>();
                        // AddQuoteItemRecord writes the reset values and CalcAfterBJDYZZChange
                        // recomputes. A non-empty sMsg from either shows a message and stops
                        // before the grid reloads.
                        dicBJDYZZ.Add("sTJYSList" + itemName.Split('|')[3].Trim(), itemName.Split('|')[1].Trim());
                        string sMsg = "";
                        XLBJDUtils.AddQuoteItemRecord(tDatabase, sBJDID, sBJFLID, GetOption(100860000, "BJU003"), dicBJDYZZ, false, "", 0, false, false, false, ref sMsg);
                        if (!sMsg.Equals(""))
                        {
                            ShowMessage(sMsg);
                            return;
                        }
                        else
                        {
                            XLBJDCalcUtils.CalcAfterBJDYZZChange(tDatabase, sqlCommand, sBJDID, 1, "", false, false, false, "", DateTime.MinValue,
                                GetOption(100860000, "BJU002"),
                                GetOption(100860000, "BJU003"),
                                tSession.UserId,
                                tSession.UserName, ref sMsg);
                          
                            if (!sMsg.Equals(""))
                            {
                                ShowMessage(sMsg);
                                return;
                            }
                            else
                            {
                                moduleGV_PageIndexChanging(null, null);
                                FormAreaUpdate();
                            }
                        }
                    }
                }
                else
                {
                    //菜单值带前缀时取因子ID
                    if (itemName.Contains("|"))
                        itemName = itemName.Trim().Split('|')[1];
                    //对非范围因子值处理
                    sqlCommand.Clear();
                    // A prefixed id such as "Root|BJ07" is reduced to "BJ07" first. The lookup
                    // returns the factor's defaults; with no row, control falls to the lock items
                    // or the not-found message.
                    sqlCommand.Add("select XLXSBJDYZZ_YZZ,XLXSBJDYZZ_MINC,XLXSBJDYZZ_MAXC,XLXSTZYZ_YZMC,XLXSTZYZ_TJMDID,XLXSTZYZ_MRTJFW,XLXSTZYZ_JJFS,XLXSTZYZ_TJYS,isnull(XLXSTZYZ_BCYTJ,'N') as XLXSTZYZ_BCYTJ from XLXSTZYZ");
                    sqlCommand.Add(" left join XLXSBJDYZZ on XLXSBJDYZZ_JGBID=XLXSTZYZ_JGBID and XLXSBJDYZZ_YZID=XLXSTZYZ_YZID");
                    sqlCommand.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID ");
                    sqlCommand.ParamByName("pYZID").Value = itemName;
                    DataSet dataSetYZXX1 = (DataSet)tDatabase.OpenDataSet(sqlCommand);
                    if (dataSetYZXX1.Tables[0].Rows.Count > 0)
                    {
                        //sDefYZZ=YZ的值 
                        string sDefYZZ = dataSetYZXX1.Tables[0].Rows[0]["XLXSBJDYZZ_YZZ"].ToString().Trim();
                        string sMinYZZ = dataSetYZXX1.Tables[0].Rows[0]["XLXSBJDYZZ_MINC"].ToString().Trim();
                        string sMaxYZZ = dataSetYZXX1.Tables[0].Rows[0]["XLXSBJDYZZ_MAXC"].ToString().Trim();
                        string sTJYS = dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_TJYS"].ToString().Trim();
                        string sBCYTJ = dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_BCYTJ"].ToString().Trim();

                        // BCYTJ "N": the value is chosen in a dialog page, and btnRefresh_Click
                        // applies it later through txtPLSZYZList.
                        if (sBCYTJ.Equals("N"))
                        {
                            //打开具体因子的菜单
                            TPageParams Params = new TPageParams();
                            Params.UrlPath = "../Components/N_XLXSBJ/XLBJD_MX_YZInfo.aspx";
                            // A factor whose TJMDID equals this fixed value opens a different
                            // dialog page with the same parameters.
                            if (dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_TJMDID"].ToString().Trim().Equals("102577028"))
                            {
                                Params.UrlPath = "../Components/N_XLXSBJ/XLBJD_YZ_ZBFWFInfo.aspx";
                            }
                            Params.AddString("YZID", itemName);
                            Params.AddString("XMMC", PageParam.GetRTrimString("XMMC"));
                            Params.AddString("BJDJE", PageParam.GetRTrimString("BJDJE"));
                            Params.AddString("DefYZZ", sDefYZZ);
                            Params.AddString("MinYZZ", sMinYZZ);
                            Params.AddString("MaxYZZ", sMaxYZZ);
                            Params.AddString("YZMC", dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_YZMC"].ToString().Trim());
                            Params.AddString("JJFS", dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim());
                            Params.AddString("MRTJFW", dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_MRTJFW"].ToString().Trim());
                            Params.AddString("PLSZAll", txtPLSZAll.Value);
                            Params.AddString("txtPLSZAllCID", txtPLSZAll.ClientID);
                            Params.AddString("txtPLSZYZListCID", txtPLSZYZList.ClientID);
                            Params.AddString("btnRefreshCID", btnRefresh.ClientID);
                            Params.AddString("FromXHDYSX", "Y");
                            OpenDialog(Params);
                        }
                        else
                        {
                            // BCYTJ "Y": after confirmation, the factor's default value is written
                            // directly, with no dialog.
                            string sQD = "即将更新选中记录的因子值，是否继续？";
                            Confirm.Register("IsQD", sQD);
                            Confirm.ShowBtnText = TConfirm.cBtnText.btYesNoCancel;
                            if (Confirm.GetValue("IsQD").Trim().Equals(""))
                            {
                                Confirm.Ask("IsQD");
                                return;
                            }
                            else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                            {
                                Confirm.Clear();
                                return;
                            }
                            else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                            {
                                Confirm.Clear();
                            }
                            //拼接所勾选的记录
                            string siTem = "";
                            int iVID = 0;
                            // The scope comes from txtPLSZAll as set at the top of this click. "N"
                            // reads the checked keys; "C" copies the matching keys into V_BJDXH.
                            if (txtPLSZAll.Value.Trim().Equals("N"))
                            {
                                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                                foreach (string sRowIndex in PK_KEY)
                                {
                                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                                    {
                                        siTem += sBJDXH + ",";
                                    }
                                }
                                siTem = siTem.TrimEnd(',');
                            }
                            else if (txtPLSZAll.Value.Trim().Equals("C"))
                            {
                                DateTime tm = MISproUtils.GetServerTime();
                                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;
                                base.InitEntityByCondition();
                                sqlCommand.Clear();
                                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                                sqlCommand.Add(" from XLXSBJDMX ");
                                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                                if (XLBJDUtils.ExistXSCPML())
                                {
                                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                                }
                              

                                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                                sqlCommand.Add(GetCondition());
                                sqlCommand.ParamByName("pID").Value = iVID;
                                sqlCommand.ParamByName("pTime").Value = tm;
                                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                                tDatabase.ExecSQL(sqlCommand);
                            }
                          
                            //有无范围因子处理
                            if (dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(""))//普通因子
                            {
                                // Ordinary factor (blank TJYS): the column is named from the id as
                                // in the clearing path and set to the default YZZ for the chosen
                                // scope.
                                sqlCommand.Clear();
                                sqlCommand.Add("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ" + itemName.Replace("BJ", "") + " = :pYZZ where XLXSBJDYZZ0_BJDID =:pBJDID ");
                                if (!siTem.Equals(""))
                                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDYZZ0_XH", siTem));
                                if (iVID > 0)
                                {
                                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pVID and V_BJDXH_BJDID = XLXSBJDYZZ0_BJDID and V_BJDXH_BJDXH = XLXSBJDYZZ0_XH) ");
                                    sqlCommand.ParamByName("pVID").Value = iVID;
                                }
                                //用因子默认值更新所选明细
                                sqlCommand.ParamByName("pYZZ").Value = dataSetYZXX1.Tables[0].Rows[0]["XLXSBJDYZZ_YZZ"].ToString().Trim();
                                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                                tDatabase.ExecSQL(sqlCommand);
                            }
                            else
                            {
                                //有范围因子处理
                                string sMsg = "";
                                // Range factor: AddQuoteItemRecord receives the key list and iVID
                                // together with the "sTJYSList"+TJYS key. A message from it stops
                                // the handler at once.
                                Dictionary<string, string> dicBJDYZZ = new Dictionary<string, string>();
                                dicBJDYZZ.Add("sTJYSList" + dataSetYZXX1.Tables[0].Rows[0]["XLXSTZYZ_TJYS"].ToString().Trim(), itemName);
                                
                                XLBJDUtils.AddQuoteItemRecord(tDatabase, sBJDID, sBJFLID, GetOption(100860000, "BJU003"), dicBJDYZZ, false, siTem, 0, iVID, false, false, false, ref sMsg);
                                if (!sMsg.Equals(""))
                                {
                                    ShowMessage(sMsg);
                                    return;
                                }
                            }
                            // The message says "selected" when a key list exists and "queried"
                            // otherwise, which also covers the V_BJDXH path.
                            if (!siTem.Trim().Equals(""))
                                ShowMessage("所选明细更新完成！");
                            else
                                ShowMessage("所查明细更新完成！");

                            if (iVID > 0)
                            {
                                sqlCommand.Clear();
                                sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                                sqlCommand.ParamByName("pVID").Value = iVID;
                                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                                tDatabase.ExecSQL(sqlCommand);
                            }

                            moduleGV_PageIndexChanging(null, null);
                            FormAreaUpdate();
                        }
                    }
                    else if (itemName.Equals("BJSD-SD") || itemName.Equals("BJSD-JS") || itemName.Equals("BJSD"))
                    {
                        // Clicking the lock parent does nothing. This branch is reached only when
                        // no factor has the clicked id, so the fixed lock ids must never match a
                        // factor id.
                        if (itemName.Equals("BJSD"))
                            return;
                        string BJSDZT = "";
                        if (itemName.Equals("BJSD-SD"))
                            BJSDZT = "Y";
                        else
                            BJSDZT = "N";
                        //拼接所勾选的记录
                        string siTem = "";
                        int iVID = 0;
                        // "N" uses the checked keys and returns when none are checked. Any other
                        // scope value copies matching rows into V_BJDXH.
                        if (txtPLSZAll.Value.Trim().Equals("N"))
                        {
                            if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
                            {
                                return;
                            }

                            string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                            foreach (string sRowIndex in PK_KEY)
                            {
                                int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                                string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                                if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                                {
                                    siTem += sBJDXH + ",";
                                }
                            }
                            siTem = siTem.TrimEnd(',');
                        }
                        else
                        {
                            DateTime tm = MISproUtils.GetServerTime();
                            iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;
                            base.InitEntityByCondition();
                            sqlCommand.Clear();
                            sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                            sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                            sqlCommand.Add(" from XLXSBJDMX ");
                            sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                            sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                            sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                            sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                            if (XLBJDUtils.ExistXSCPML())
                            {
                                sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                                sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                                sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                            }

                            sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                            sqlCommand.Add(GetCondition());
                            sqlCommand.ParamByName("pID").Value = iVID;
                            sqlCommand.ParamByName("pTime").Value = tm;
                            sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                            tDatabase.ExecSQL(sqlCommand);
                        }

                        sqlCommand.Clear();
                        // Sets the lock flag to "Y" or "N" for the scope. The raise and lower
                        // handlers skip rows whose flag is 'Y'.
                        sqlCommand.Add("update XLXSBJDMX set XLXSBJDMX_BJSDBZ = :pSDBZ where XLXSBJDMX_BJDID =:pBJDID ");
                        if (!siTem.Equals(""))
                            sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", siTem));
                        if (iVID > 0)
                        {
                            sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pVID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                            sqlCommand.ParamByName("pVID").Value = iVID;
                        }
                        sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                        sqlCommand.ParamByName("pSDBZ").Value = BJSDZT;
                        tDatabase.ExecSQL(sqlCommand);

                        if (txtPLSZAll.Value.Trim().Equals("N"))
                        {
                            if (BJSDZT.Equals("Y"))
                                ShowMessage("已将勾选明细报价锁定标记更新为锁定！");
                            else
                                ShowMessage("已将勾选明细报价锁定标记更新为未锁定！");
                        }
                        else
                        {
                            if (BJSDZT.Equals("Y"))
                                ShowMessage("已将所查明细报价锁定标记更新为锁定！");
                            else
                                ShowMessage("已将所查明细报价锁定标记更新为未锁定！");
                        }

                        if (iVID > 0)
                        {
                            sqlCommand.Clear();
                            sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                            sqlCommand.ParamByName("pVID").Value = iVID;
                            sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                            tDatabase.ExecSQL(sqlCommand);
                        }

                        moduleGV_PageIndexChanging(null, null);
                        FormAreaUpdate();
                    }
                    else
                    {
                        // The id matched neither a factor nor a lock item, so the factor is
                        // treated as gone.
                        ShowMessage("所选调价因子记录已不存在，请关闭页面后重试！");
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the current page of the grid and the form without changing any data.
        /// </summary>
        protected void btnOnlyRefresh_Click(object sender, EventArgs e)
        {
            moduleGV_PageIndexChanging(null, null);
            FormAreaUpdate();
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string siTem = "";
            int iVID = 0;
            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);

            // The scope comes from txtPLSZAll, which was set when the menu item was clicked, not
            // from the current checks.
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                foreach (string sRowIndex in PK_KEY)
                {
                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                    {
                        siTem += sBJDXH + ",";
                    }
                }
                siTem = siTem.TrimEnd(',');
            }
            else if (txtPLSZAll.Value.Trim().Equals("C"))
            {
                DateTime tm = MISproUtils.GetServerTime();
                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;
                base.InitEntityByCondition();
                sqlCommand.Clear();
                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                sqlCommand.Add(" from XLXSBJDMX ");
                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                if (XLBJDUtils.ExistXSCPML())
                {
                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                }

                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                sqlCommand.Add(GetCondition());
                sqlCommand.ParamByName("pID").Value = iVID;
                sqlCommand.ParamByName("pTime").Value = tm;
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);
            }

            // Expects "id|value|flags" with at least three parts. Flags "Y" set only bChanged,
            // while "Y,N,Y" set all three, so "BJ05|3.5|Y,N,Y" gives BJ05, 3.5, changed, no MRZ,
            // FWZ. A flags part with exactly two items throws on [2].
            string[] sTemp = txtPLSZYZList.Value.Trim().Split(new char[] { '|' });
            string sYZID = sTemp[0].Trim();
            double dYZZ = CMISproConvert.StrToFloat(sTemp[1]);
            string TempAdd = sTemp[2].Trim();
            bool bChanged = TempAdd.Split(new char[] { ',' })[0].Equals("Y") ? true : false;
            bool bMRZ = false;
            bool bFWZ = false;
            if (TempAdd.Split(new char[] { ',' }).Length > 1)
            {
                bMRZ = TempAdd.Split(new char[] { ',' })[1].Equals("Y") ? true : false;
                bFWZ = TempAdd.Split(new char[] { ',' })[2].Equals("Y") ? true : false;
            }
            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            string sMsg = "";

            //通过报价方案ID取方案信息
            PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(sBJFLID);
            // With a formula value present, UpdateJMBGS runs before PLTJ_BJDYZ and the category's
            // SimplifiedReportUserId is replaced by "". Both calls take the same scope, factor and
            // option arguments.
            if (!txtJMBGS.Value.Equals(""))
            {
                XLBJDUtils.UpdateJMBGS(sBJDID,siTem, txtJMBGS.Value);
                XLBJDInfo.PLTJ_BJDYZ(siTem, iVID, sBJDID, sYZID, dYZZ, false, "", "", 0,
                    "", 0, bChanged, bMRZ, bFWZ,
                    "", tSession.UserId, tSession.UserName,
                    GetOption(100860000, "BJU002"),
                    GetOption(100860000, "BJU003"),
                    ref sMsg);
            }
            else
            {
                XLBJDInfo.PLTJ_BJDYZ(siTem, iVID, sBJDID, sYZID, dYZZ, false, "", "", 0,
                    "", 0, bChanged, bMRZ, bFWZ,
                    tBJFLXX.SimplifiedReportUserId, tSession.UserId, tSession.UserName,
                    GetOption(100860000, "BJU002"),
                    GetOption(100860000, "BJU003"),
                    ref sMsg);
            }

            // A message from PLTJ_BJDYZ is shown, but cleanup and the grid reload still run.
            if (!sMsg.Equals(""))
            {
                ShowMessage(sMsg);
            }

            if (iVID > 0)
            {
                sqlCommand.Clear();
                sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                sqlCommand.ParamByName("pVID").Value = iVID;
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);
            }

            //刷新明细记录
            moduleGV_PageIndexChanging(null, null);
            FormAreaUpdate();
        }

        protected void btnRefreshBJSF_Click(object sender, EventArgs e)
        {
            string sTZZ = txtBJSF.Value;
            string sJCLLX = PageParam.GetRTrimString("JCLLX");
            string sLJJCLLX = PageParam.GetRTrimString("LJJCLLX");

            string sCPBJMRXSWS = PageParam.GetRTrimString("CPBJMRXSWS"); //报价默认小数位数
            // The rounding step is 10^-d printed with nine decimals; d = 4 gives "0.000100000".
            // RoundFix(x/step,0)*step then rounds x to d places. Only 0 to 9 places can be
            // expressed with nine printed decimals.
            string sChuli = System.Math.Pow(10, -1 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");

            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            string siTem = "";
            int iVID = 0;
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
                {
                    return;
                }
                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                foreach (string sRowIndex in PK_KEY)
                {
                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                    {
                        siTem += sBJDXH + ",";
                    }
                }
                siTem = siTem.TrimEnd(',');
            }
            else if (txtPLSZAll.Value.Trim().Equals("C"))
            {
                DateTime tm = MISproUtils.GetServerTime();
                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;
                base.InitEntityByCondition();
                sqlCommand.Clear();
                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                sqlCommand.Add(" from XLXSBJDMX ");
                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                if (XLBJDUtils.ExistXSCPML())
                {
                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                }

                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                sqlCommand.Add(GetCondition());
                sqlCommand.ParamByName("pID").Value = iVID;
                sqlCommand.ParamByName("pTime").Value = tm;
                sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                tDatabase.ExecSQL(sqlCommand);
            }

            // Difference amounts round to iBJU002 places, clamped like iXSWS. Prices use the
            // CPBJMRXSWS step instead.
            int iBJU002 = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (iBJU002 < 0) iBJU002 = 0;
            else if (iBJU002 > 8) iBJU002 = 8;

            //读取系统选项 上浮计算方式 UM：报价*(1+上浮率)  其他：报价/(1-上浮率)
            string sBJSFTJFS = XLBJDUtils.GetQuoteStatMode();

            string sBJJETC = "";
            string sCPBJTC = "";

            // Price 100 raised by 5 percent: "UM" gives 100×1.05 = 105. The other mode gives
            // 100/0.95 = 105.263157…, which rounds to 105.2632 with 4 places.
            if (sBJSFTJFS.Equals("UM"))
            {
                sCPBJTC = "XLXSBJDMX_CPBJ*(1+:pUpdCPBJ/100.0)";
                // The amount is BJSL times the rounded new price plus TZBJJE, rounded to 2 places;
                // for example, 10 × 105.2632 + 0 gives 1052.63.
                sBJJETC = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ*(1+:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", sChuli);
            }
            else
            {
                sCPBJTC = "XLXSBJDMX_CPBJ/(1-:pUpdCPBJ/100.0)";
                sBJJETC = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ/(1-:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", sChuli);
            }

            //按报价小数位数取整
            sqlCommand.Clear();
            // Every right-hand side sees the row's values from before the update, so each column
            // repeats the full new-price expression instead of reading the new XLXSBJDMX_CPBJ.
            sqlCommand.Add("update XLXSBJDMX set ");
            sqlCommand.Add(string.Format("XLXSBJDMX_CPBJ=RoundFix((" + sCPBJTC + ")/{0},0)*{0},", sChuli));
            // TZCPBJ is the percent change from TZQCPBJ (0 when TZQCPBJ is 0), e.g. 100 to 105
            // gives 5. TZQBJJE is quantity times the new price, rounded to 2.
            sqlCommand.Add(string.Format("XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*(RoundFix((" + sCPBJTC + ")/{0}, 0)*{0}-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),", sChuli));
            sqlCommand.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_BJSL*(RoundFix((" + sCPBJTC + ")/{0},0)*{0}),2),", sChuli));
            sqlCommand.Add("XLXSBJDMX_BJJE=" + sBJJETC + ",");

            // The list amount is JGBBJ×BJSL. Type 1 gives (amount−list)/amount, 2 gives
            // (list−amount)/list, 3 gives list/amount with zero difference, and 4 gives
            // (amount−list)/list; any other type zeroes both. Amount 1052.63 and list 1000 give
            // 5.00 for type 1 and −5.26 for type 2.
            if (sJCLLX.Equals("1"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sBJJETC + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + iBJU002 + "), ");
            }
            else if (sJCLLX.Equals("2"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + sBJJETC + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + sBJJETC + "," + iBJU002 + "), ");
            }
            else if (sJCLLX.Equals("3"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL=case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE=0, ");
            }
            else if (sJCLLX.Equals("4"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sBJJETC + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + iBJU002 + "), ");
            }
            else
            {
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL=0,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE=0,");
            }

            // Material rate by type: 1 compares CLCB×BJSL against the amount, 2 compares
            // BJDHQCLCB×BJSL against the amount, 3 compares against the BJDHQCLCB cost, and 4 is
            // cost over amount. Any other type sets 0.
            if (sLJJCLLX.Equals("1"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
            }
            else if (sLJJCLLX.Equals("2"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
            }
            else if (sLJJCLLX.Equals("3"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
            }
            else if (sLJJCLLX.Equals("4"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
            }
            else
            {
                sqlCommand.Add("XLXSBJDMX_CLCBJCL=0,");
            }

            // The material-rate lock flag is reset to 'N' on every updated row. This is the final
            // assignment, so it carries no trailing comma.
            sqlCommand.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");

            sqlCommand.Add(" where XLXSBJDMX_BJDID=:pBJDID ");

            // Restricts the update to the key list or V_BJDXH scope. The unlocked-row condition
            // that follows applies in both cases.
            if (!siTem.Trim().Equals(""))
                sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", siTem));
            if (iVID > 0)
            {
                sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pVID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                sqlCommand.ParamByName("pVID").Value = iVID;
            }
            //只计算未锁定的记录
            sqlCommand.Add("   and isnull(XLXSBJDMX_BJSDBZ,'N')<>'Y'");


            // :pUpdCPBJ is the percentage as entered, e.g. 5 for five percent; the SQL divides it
            // by 100.0.
            sqlCommand.ParamByName("pUpdCPBJ").Value = CMISproConvert.StrToFloat(sTZZ);
            sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
            tDatabase.ExecSQL(sqlCommand);

            if (iVID > 0)
            {
                sqlCommand.Clear();
                sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                sqlCommand.ParamByName("pVID").Value = iVID;
                sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                tDatabase.ExecSQL(sqlCommand);
            }

            //刷新明细记录
            moduleGV_PageIndexChanging(null, null);
            FormAreaUpdate();
        }

        protected void btnRefreshBJXF_Click(object sender, EventArgs e)
        {
            // Lowers prices with the same flow and columns as btnRefreshBJSF_Click, except for the
            // price formula chosen below.
            string sTZZ = txtBJXF.Value;
            string sJCLLX = PageParam.GetRTrimString("JCLLX");
            string sLJJCLLX = PageParam.GetRTrimString("LJJCLLX");
            string sCPBJMRXSWS = PageParam.GetRTrimString("CPBJMRXSWS"); //报价默认小数位数
            string sChuli = System.Math.Pow(10, -1 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");


            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            string siTem = "";
            int iVID = 0;
            if (txtPLSZAll.Value.Trim().Equals("N"))
            {
                if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
                {
                    return;
                }
                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                foreach (string sRowIndex in PK_KEY)
                {
                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                    {
                        siTem += sBJDXH + ",";
                    }
                }
                siTem = siTem.TrimEnd(',');
            }
            else if (txtPLSZAll.Value.Trim().Equals("C"))
            {
                DateTime tm = MISproUtils.GetServerTime();
                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;
                base.InitEntityByCondition();
                sqlCommand.Clear();
                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                sqlCommand.Add(" from XLXSBJDMX ");
                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                if (XLBJDUtils.ExistXSCPML())
                {
                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                }

                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                sqlCommand.Add(GetCondition());
                sqlCommand.ParamByName("pID").Value = iVID;
                sqlCommand.ParamByName("pTime").Value = tm;
                sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                tDatabase.ExecSQL(sqlCommand);
            }

            int iBJU002 = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (iBJU002 < 0) iBJU002 = 0;
            else if (iBJU002 > 8) iBJU002 = 8;

            //读取系统选项 下浮计算方式 DD：报价/(1+下浮率) 其他：报价*(1-下浮率)
            string sBJXFTJFS = XLBJDUtils.GetQuoteSubtotalMode();

            string sBJJETC = "";
            string sCPBJTC = "";

            // Price 100 lowered by 5 percent: "DD" gives 100/1.05 = 95.238095…, which is 95.2381
            // with 4 places. The other mode gives 100×0.95 = 95.
            if (sBJXFTJFS.Equals("DD"))
            {
                sCPBJTC = "XLXSBJDMX_CPBJ/(1+:pUpdCPBJ/100.0)";
                sBJJETC = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ/(1+:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", sChuli);
            }
            else
            {
                sCPBJTC = "XLXSBJDMX_CPBJ*(1-:pUpdCPBJ/100.0)";
                sBJJETC = string.Format("RoundFix(XLXSBJDMX_BJSL*RoundFix((XLXSBJDMX_CPBJ*(1-:pUpdCPBJ/100.0))/{0},0)*{0}+XLXSBJDMX_TZBJJE,2)", sChuli);
            }

            //按报价小数位数取整
            sqlCommand.Clear();
            sqlCommand.Add("update XLXSBJDMX set ");
            sqlCommand.Add(string.Format("XLXSBJDMX_CPBJ=RoundFix((" + sCPBJTC + ")/{0},0)*{0},", sChuli));
            sqlCommand.Add(string.Format("XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*(RoundFix((" + sCPBJTC + ")/{0},0)*{0}-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),", sChuli));
            sqlCommand.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_BJSL*(RoundFix((" + sCPBJTC + ")/{0},0)*{0}),2),", sChuli));
            sqlCommand.Add("XLXSBJDMX_BJJE=" + sBJJETC + ",");

            if (sJCLLX.Equals("1"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sBJJETC + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + iBJU002 + "), ");

            }
            else if (sJCLLX.Equals("2"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + sBJJETC + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + sBJJETC + "," + iBJU002 + "), ");
            }
            else if (sJCLLX.Equals("3"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL=case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE=0, ");
            }
            else if (sJCLLX.Equals("4"))
            {
                //jgbbjjcl,jgbbjjce
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sBJJETC + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + iBJU002 + "), ");
            }
            else
            {
                sqlCommand.Add("XLXSBJDMX_JGBBJJCL=0,");
                sqlCommand.Add("XLXSBJDMX_JGBBJJCE=0,");
            }

            if (sLJJCLLX.Equals("1"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
            }
            else if (sLJJCLLX.Equals("2"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
            }
            else if (sLJJCLLX.Equals("3"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sBJJETC + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
            }
            else if (sLJJCLLX.Equals("4"))
            {
                //cljjcjcl
                sqlCommand.Add("XLXSBJDMX_CLCBJCL =case when " + sBJJETC + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sBJJETC + "),2) end,");
            }
            else
            {
                sqlCommand.Add("XLXSBJDMX_CLCBJCL=0,");
            }

            sqlCommand.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");

            sqlCommand.Add(" where XLXSBJDMX_BJDID=:pBJDID ");

            if (!siTem.Trim().Equals(""))
                sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", siTem));
            if (iVID > 0)
            {
                sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pVID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                sqlCommand.ParamByName("pVID").Value = iVID;
            }
            //只计算未锁定的记录
            sqlCommand.Add("   and isnull(XLXSBJDMX_BJSDBZ,'N')<>'Y'");


            sqlCommand.ParamByName("pUpdCPBJ").Value = CMISproConvert.StrToFloat(sTZZ);
            sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
            tDatabase.ExecSQL(sqlCommand);

            if (iVID > 0)
            {
                sqlCommand.Clear();
                sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                sqlCommand.ParamByName("pVID").Value = iVID;
                sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                tDatabase.ExecSQL(sqlCommand);
            }

            //刷新明细记录
            moduleGV_PageIndexChanging(null, null);
            FormAreaUpdate();
        }

        protected void btnRefreshLJJCL_Click(object sender, EventArgs e)
        {
       
            string sTZZ = txtTZZ.Value;
            // Expects exactly five parts, "scope|min|max|type|flags". The flags need at least two
            // comma items, as in "N|1|5|2|Y,N".
            string[] arrTZZ = sTZZ.Split(new char[] { '|' });
            if (arrTZZ.Length != 5)
            {
                return;
            }

            string sPLSZAll = arrTZZ[0].Trim();
            string sMin = arrTZZ[1].Trim();
            double dMax = CMISproConvert.StrToFloat(arrTZZ[2]);
            string sTZJCLLX = arrTZZ[3].Trim();
            string sZDXJBZ = arrTZZ[4].Trim();
            bool bChanged = sZDXJBZ.Split(new char[] { ',' })[0].Equals("Y") ? true : false;
            bool bMRZ = sZDXJBZ.Split(new char[] { ',' })[1].Equals("Y") ? true : false;


            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);

            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sJCLLX = PageParam.GetRTrimString("JCLLX");
            string sLJJCLLX = PageParam.GetRTrimString("LJJCLLX");
            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            string sCPBJMRXSWS = PageParam.GetRTrimString("CPBJMRXSWS"); //报价默认小数位数
            string sZDXJJCLLX = PageParam.GetRTrimString("ZDXJJCLLX");
            string sJYF = PageParam.GetRTrimString("JYF");
            string sYSJDID = PageParam.GetRTrimString("YSJDID");
            string sGYSID = PageParam.GetRTrimString("GYSID");
            string sYFWLID = PageParam.GetRTrimString("YFWLID");
            string sBJHYF = PageParam.GetRTrimString("BJHYF");

            string siTem = "";
            int iVID = 0;
            // The "N" scope is read from the first part of the dialog string, while the "C" scope
            // is read from txtPLSZAll.
            if (sPLSZAll.Equals("N"))
            {
                if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
                {
                    return;
                }
                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                foreach (string sRowIndex in PK_KEY)
                {
                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                    {
                        siTem += sBJDXH + ",";
                    }
                }
                siTem = siTem.TrimEnd(',');
            }
            else if (txtPLSZAll.Value.Trim().Equals("C"))
            {
                DateTime tm = MISproUtils.GetServerTime();
                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;
                base.InitEntityByCondition();
                sqlCommand.Clear();
                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                sqlCommand.Add(" from XLXSBJDMX ");
                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                if (XLBJDUtils.ExistXSCPML())
                {
                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                }

                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                sqlCommand.Add(GetCondition());
                sqlCommand.ParamByName("pID").Value = iVID;
                sqlCommand.ParamByName("pTime").Value = tm;
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);
            }

            int iBJU002 = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (iBJU002 < 0) iBJU002 = 0;
            else if (iBJU002 > 8) iBJU002 = 8;
            string sMsg = "";

            // The rate computation is delegated to XLBJDInfo. The minimum is passed as text and
            // the maximum as a parsed double, together with the page's rate types and both decimal
            // settings.
            XLBJDInfo.BatchAdjustMaterialPriceDiffRate(siTem, iVID, sBJDID, 
                sBJFLID, dMax, sTZJCLLX, sMin, 
                sJCLLX, sLJJCLLX, sZDXJJCLLX,
                sJYF, sYFWLID, 
                sBJHYF, 
                sCPBJMRXSWS, iBJU002,
                GetOption(100860000, "BJU002"),
                bChanged, bMRZ,
                ref sMsg);


            if (!sMsg.Equals(""))
            {
                ShowMessage(sMsg);
            }

            if (iVID > 0)
            {
                sqlCommand.Clear();
                sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                sqlCommand.ParamByName("pVID").Value = iVID;
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);
            }

            moduleGV_PageIndexChanging(null, null);
            FormAreaUpdate();
        }

        protected void btnRefreshBJXJ_Click(object sender, EventArgs e)
        {
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sJCLLX = PageParam.GetRTrimString("JCLLX");
            string sLJJCLLX = PageParam.GetRTrimString("LJJCLLX");
            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            string sCPBJMRXSWS = PageParam.GetRTrimString("CPBJMRXSWS"); //报价默认小数位数
            string sZDXJJCLLX = PageParam.GetRTrimString("ZDXJJCLLX");
            string sJYF = PageParam.GetRTrimString("JYF");
            string sYFWLID = PageParam.GetRTrimString("YFWLID");
            string sBJHYF = PageParam.GetRTrimString("BJHYF");
			string sTZZ = txtTZZ.Value;
            // Expects exactly four parts, "scope|KD|JJ|default". The two middle parts are parsed
            // through the two-argument StrToFloat with 0.
            string[] arrTZZ = sTZZ.Split(new char[] { '|' });
            if (arrTZZ.Length != 4)
            {
                return;
            }

            string sPLSZAll = arrTZZ[0].Trim();
            double dBJXJKDZ = CMISproConvert.StrToFloat(arrTZZ[1].Trim(), 0);
            double dBJXJJJZ = CMISproConvert.StrToFloat(arrTZZ[2].Trim(), 0);
            string sBJXJMRZBJS = arrTZZ[3].Trim();
            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            string siTem = "";
            int iVID = 0;
            // Scope rules match btnRefreshLJJCL_Click: "N" comes from the dialog string and "C"
            // from txtPLSZAll.
            if (sPLSZAll.Equals("N"))
            {
                if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
                {
                    return;
                }
                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                foreach (string sRowIndex in PK_KEY)
                {
                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                    {
                        siTem += sBJDXH + ",";
                    }
                }
                siTem = siTem.TrimEnd(',');
            }
            else if (txtPLSZAll.Value.Trim().Equals("C"))
            {
                DateTime tm = MISproUtils.GetServerTime();
                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;
                base.InitEntityByCondition();
                sqlCommand.Clear();
                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                sqlCommand.Add(" from XLXSBJDMX ");
                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                if (XLBJDUtils.ExistXSCPML())
                {
                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                }

                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                sqlCommand.Add(GetCondition());
                sqlCommand.ParamByName("pID").Value = iVID;
                sqlCommand.ParamByName("pTime").Value = tm;
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);
            }

            string sMsg = "";
            // Limit-price computation is delegated to XLBJDInfo with the page's rate and freight
            // parameters and the three dialog values.
            XLBJDInfo.BatchAdjustQuoteLimitPrice(siTem, iVID, sBJDID, sBJFLID, 
                sJCLLX, sLJJCLLX, 
                sZDXJJCLLX, sJYF, sYFWLID, 
                sBJHYF,
                sCPBJMRXSWS,
                GetOption(100860000, "BJU002"),
                sBJXJMRZBJS, dBJXJKDZ, dBJXJJJZ,ref sMsg);

            if (!sMsg.Equals(""))
            {
                ShowMessage(sMsg);
            }

            if (iVID > 0)
            {
                sqlCommand.Clear();
                sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                sqlCommand.ParamByName("pVID").Value = iVID;
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);
            }

            moduleGV_PageIndexChanging(null, null);
            FormAreaUpdate();
        }

       
        private bool CheckModule(string sUMID)
        {
            // True only when the module is active and the current user's right on it includes
            // Open. The string id is parsed with CMISproConvert.StrToInt.
            int dm = CMISproConvert.StrToInt(sUMID);
            UserRight CurUR = OpRightUtils.GetUserRight(tSession.UserId, dm);
            return (DSActiveModule.IsActiveModule(dm) && CurUR.Open);
        }

        protected void btnGXBJCP_Click(object sender, EventArgs e)
        {
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sQDBJCP = "勾选明细";
            bool bAllMX = false;
            // With no checked row, the scope is every row matching GetCondition, copied into
            // V_BJDXH as in the other batch handlers.
            if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
            {
                bAllMX = true;
                sQDBJCP = "所查明细";
            }

            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlCommand = new SqlBuilder(tDatabase);
            string sBJDXHList = "";
            int iVID = 0;

            if (bAllMX)
            {
                DateTime tm = MISproUtils.GetServerTime();
                iVID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID", "") + 1;

                base.InitEntityByCondition();

                sqlCommand.Clear();
                sqlCommand.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                sqlCommand.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                sqlCommand.Add(" from XLXSBJDMX ");
                sqlCommand.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID ");
                sqlCommand.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXSBJDMX_DYDJID ");
                sqlCommand.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                sqlCommand.Add(" left join XLGGB on XLGGB_XLGGID= XLXSBJXLGGTHB_XLGGIDCH and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                if (XLBJDUtils.ExistXSCPML())
                {
                    sqlCommand.Add(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ') ");
                    sqlCommand.Add(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' ' ");
                    sqlCommand.Add(" left join XLXSCPML on XLXSCPML_CPMLID= (case when XHMLA.XLXSBJXHML_CPMLID is null then XHMLB.XLXSBJXHML_CPMLID else XHMLA.XLXSBJXHML_CPMLID end ) ");
                }

                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                sqlCommand.Add(GetCondition());
                sqlCommand.ParamByName("pID").Value = iVID;
                sqlCommand.ParamByName("pTime").Value = tm;
                sqlCommand.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                tDatabase.ExecSQL(sqlCommand);

            }
            else
            {

                if (!(grdContentGrid.CheckBox && !string.IsNullOrEmpty(grdContentGrid.CheckedRowIndexs)))
                {
                    return;
                }

                string[] PK_KEY = grdContentGrid.CheckedRowIndexs.Split(',');
                foreach (string sRowIndex in PK_KEY)
                {
                    int iRowIndex = CMISproConvert.StrToInt(sRowIndex.Trim());
                    string sBJDXH = grdContentGrid.DataKeys[iRowIndex]["XLXSBJDMX_XH"].ToString().Trim();
                    if (!sBJDXH.Equals("") && !sBJDXH.Equals("0"))
                    {
                        sBJDXHList += sBJDXH + ",";
                    }
                }
                sBJDXHList = sBJDXHList.TrimEnd(',');
            }

            string sQD = "将更新" + sQDBJCP + "报价产品，是否继续？";
            Confirm.Register("IsQD", sQD);
            Confirm.ShowBtnText = TConfirm.cBtnText.btYesNoCancel;
            if (Confirm.GetValue("IsQD").Trim().Equals(""))
            {
                Confirm.Ask("IsQD");
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
            {
                Confirm.Clear();
                if (iVID > 0)
                {
                    sqlCommand.Clear();
                    sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                    sqlCommand.ParamByName("pVID").Value = iVID;
                    sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                    tDatabase.ExecSQL(sqlCommand);
                }
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
            {
                Confirm.Clear();

                sqlCommand.Clear();

                // Rebuilds BJCP from the trimmed model, voltage and spec ids joined with spaces,
                // nulls as ''; for example X1, D2 and G3 give "X1 D2 G3". The BJCP tree shows
                // these texts after its next rebuild.
                sqlCommand.Add    (" update XLXSBJDMX set XLXSBJDMX_BJCP=ISNULL(rtrim(XLXSBJDMX_XLXHID), '')+' '+ISNULL(rtrim(XLXSBJDMX_DYDJID), '')+' '+ISNULL(rtrim(XLXSBJDMX_XLGGID), '') ");
                sqlCommand.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
                if (!sBJDXHList.Equals(""))
                    sqlCommand.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                if (iVID > 0)
                {
                    sqlCommand.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                    sqlCommand.ParamByName("pID").Value = iVID;
                }
                sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                tDatabase.ExecSQL(sqlCommand);

                // Temporary scope rows are removed only after the update that filtered through
                // them.
                if (iVID > 0)
                {
                    sqlCommand.Clear();
                    sqlCommand.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                    sqlCommand.ParamByName("pVID").Value = iVID;
                    sqlCommand.ParamByName("pBJDID").Value = sBJDID;
                    tDatabase.ExecSQL(sqlCommand);
                }

                moduleGV_PageIndexChanging(null, null);
                FormAreaUpdate();
            }
        }
    }
}
