/*
 * Runs the parse, rule and adjustment menus of the bid-detail import grid. Each dropdown handler
 * fills its menu button's nodes just before the menu opens, and the matching click handler either
 * opens a dialog page or reworks the checked detail rows. The rework handlers share one path:
 * require checked rows, collect their import line numbers through QueryGrid_Checked, and load
 * those XLWBBJDMX rows into a DataSet. They then fill the shared modelIdList, specIdList and
 * voltageIdList fields, edit the DataSet in place with the chosen routine, save it with UpdateData
 * and refresh the grid through btnCallBack_Click. Row binding paints an ID cell yellow when its
 * flag cell is set.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : BraraRia.N_MODEL.Page.OperationBase
    {
        /// <summary>
        /// Only data rows are coloured; header, footer and other row types go straight to the base
        /// handler. Model, spec and voltage grade are each checked the same way: a flag cell whose
        /// trimmed text is exactly "Y" gives the matching ID cell a yellow BackColor attribute. Any
        /// other value, including empty text or lowercase "y", leaves that cell unchanged.
        /// </summary>
        protected override void Grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                string wbBGCPBJXHBHG = QueryGrid.GetCellByFieldName("XHBHG", e.Row).Text.Trim();
                if (wbBGCPBJXHBHG.Equals("Y"))
                {
                    QueryGrid.GetCellByFieldName("XLWBBJDMX_XLXHID", e.Row).Attributes["BackColor"] = "#FFFF00";
                }

                string wbBGCPBJGGBHG = QueryGrid.GetCellByFieldName("GGBHG", e.Row).Text.Trim();
                if (wbBGCPBJGGBHG.Equals("Y"))
                {
                    QueryGrid.GetCellByFieldName("XLWBBJDMX_XLGGID", e.Row).Attributes["BackColor"] = "#FFFF00";
                }

                string wbBGCPBJDYDJBHG = QueryGrid.GetCellByFieldName("DYDJBHG", e.Row).Text.Trim();
                if (wbBGCPBJDYDJBHG.Equals("Y"))
                {
                    QueryGrid.GetCellByFieldName("XLWBBJDMX_DYDJID", e.Row).Attributes["BackColor"] = "#FFFF00";
                }
            }
            // The base handler runs after the colouring, for every row type.
            base.Grid_RowDataBound(sender, e);
        }

        #region 解析拆分
        /// <summary>
        /// Node keys are the strings btnBJCPJX_MenuItemClick switches on, so display order need not
        /// follow key order. The format rules come first, then key "5" (KV to kV replacement) and
        /// key "8" (voltage grade replacement dialog). A new node needs a matching case in the
        /// click handler; otherwise it falls to the default case, which parses nothing but still
        /// saves and refreshes.
        /// </summary>
        protected void btnBJCPJX_OnDropDown(object sender, EventArgs e)
        {
            ProductItemButton.Nodes.Clear();
            ProductItemButton.Nodes.Add(new gtTreeNode("0", "型号-规格"));
            ProductItemButton.Nodes.Add(new gtTreeNode("1", "型号 规格"));
            ProductItemButton.Nodes.Add(new gtTreeNode("2", "型号-电压等级-规格"));
            ProductItemButton.Nodes.Add(new gtTreeNode("3", "型号-电压等级 规格"));
            ProductItemButton.Nodes.Add(new gtTreeNode("4", "型号 电压等级 规格"));
            ProductItemButton.Nodes.Add(new gtTreeNode("6", "型号 规格 电压等级"));
            ProductItemButton.Nodes.Add(new gtTreeNode("7", "型号-电压等级,规格"));
            ProductItemButton.Nodes.Add(new gtTreeNode("9", "型号规格"));
            ProductItemButton.Nodes.Add(new gtTreeNode("5", "KV替换kV"));//KV替换kV
            ProductItemButton.Nodes.Add(new gtTreeNode("8", "电压等级替换"));
            MenuAreaUpdate();
        }

        /// <summary>
        /// Parses the checked rows with the split format the user picked, using the ID lists as
        /// lookup tables, then writes the result back.
        /// </summary>
        protected void btnBJCPJX_MenuItemClick(object sender, string ItemIndex)
        {
            //解析系统参数设置
            QuoteSettings xlxsbjpzxx = XLBJDUtils.GetQuoteConfigByMdId(100860043);

            // Key "8" only opens the voltage replacement dialog and passes it btnCallBack's client
            // ID. It returns before the checked-row check, so it works with nothing selected.
            if (ItemIndex.Equals("8"))
            {
                TPageParams vPageParams = new TPageParams();
                vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_DYDJTHList.aspx";
                vPageParams.Title = "电压等级替换";
                vPageParams.AddString("btnCallBack", this.btnCallBack.ClientID);
                OpenDialog(vPageParams);
                return;
            }

            // An empty CheckedRows string means no row is ticked, so the handler stops here with a
            // message.
            if (QueryGrid.CheckedRows.Equals(""))
            {
                ShowMessage("请先勾选记录！"); return;
            }

            string saveDRHH = "";
            // QueryGrid_Checked fills saveDRHH from the ticked rows, and that value is the only
            // source of the line-number filter below.
            QueryGrid_Checked(ref saveDRHH);
            string wbbjdid = this.txtWBBJDID.Text.Trim();
            // When the page has no SELBJDID, a single space is bound instead of an empty string,
            // so the query compares XLWBBJDMX_BJDID with " ".
            string SELBJDID = !PageParam.GetRTrimString("SELBJDID").Equals("") ? PageParam.GetRTrimString("SELBJDID") : " ";
            TDatabase vDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder vSQL = new SqlBuilder(vDatabase);
            vSQL.Clear();
            vSQL.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
            vSQL.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
            vSQL.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,XLWBBJDMX_XDBZ,   ");
            vSQL.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
            vSQL.Add(" from XLWBBJDMX ");
            // The two IDs are bound as parameters, while the DRHH condition is text built by
            // GetWhereEqual from saveDRHH. Only the checked lines are therefore loaded, edited and
            // saved.
            vSQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  and "
                + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", saveDRHH));
            vSQL.ParamByName("pWBBJDID").Value = wbbjdid;
            vSQL.ParamByName("pBJDID").Value = SELBJDID;
            DataSet vDataSet = vDatabase.OpenDataSet(vSQL);

            // The shared ID list fields are refilled from the database before parsing, and every
            // format case except "5" receives them.
            GetXLXHIDList(vDatabase, vSQL, true, ref modelIdList);
            GetXLGGIDList(vDatabase, vSQL, ref specIdList);
            GetDYDJIDList(vDatabase, vSQL, ref voltageIdList);

            // When ExternalQuotePricePrecision is "Y", keyword-based XLYS assignment runs here
            // before the chosen parse. btnBJCPJX_Click runs the same step after its parsing.
            if (xlxsbjpzxx.ExternalQuotePricePrecision.Equals("Y"))
                AssignXlysByKeyword(ref vDataSet);

            // Each key selects one split format. For example, "0" splits model and spec joined by
            // a hyphen, "4" splits model, voltage grade and spec separated by spaces, and "9"
            // handles model and spec written together. Key "5" only does the KV to kV replacement
            // and takes no ID lists.
            switch (ItemIndex)
            {
                case "0":
                    AnalysisByXH_GG(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                case "1":
                    AnalysisByXHGG(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                case "2":
                    AnalysisByXH_DY_GG(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                case "3":
                    AnalysisByXH_DYGG(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                case "4":
                    AnalysisByXHDYGG(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                case "6":
                    AnalysisByXHGGDY(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                case "7":
                    AnalysisByXH_DY_GG1(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                case "5":
                    Analysis_XH(ref vDataSet); break;
                case "9":
                    AnalysisByXHANDGG(ref vDataSet, modelIdList, specIdList, voltageIdList); break;
                default: break;
            }

            // This runs for every key that reaches it, including unknown ones. UpdateData receives
            // the same database, builder, IDs and edited DataSet, and the grid is then refreshed.
            UpdateData(vDatabase, vSQL, wbbjdid, SELBJDID, vDataSet);
            btnCallBack_Click(null, null);
        }
        #endregion


        #region 备选标准产品解析

        /// <summary>
        /// Parses checked rows as alternative standard products through a fixed chain of steps
        /// rather than a format the user picks.
        /// </summary>
        protected void btnBJCPJX_Click(object sender, EventArgs e)
        {
            //解析系统参数设置
            QuoteSettings xlxsbjpzxx = XLBJDUtils.GetQuoteConfigByMdId(100860043);

            if (QueryGrid.CheckedRows.Equals(""))
            {
                ShowMessage("请先勾选记录！"); return;
            }

            string saveDRHH = "";
            QueryGrid_Checked(ref saveDRHH);
            string wbbjdid = this.txtWBBJDID.Text.Trim();
            string SELBJDID = !PageParam.GetRTrimString("SELBJDID").Equals("") ? PageParam.GetRTrimString("SELBJDID") : " ";
            TDatabase vDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder vSQL = new SqlBuilder(vDatabase);
            vSQL.Clear();
            vSQL.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
            vSQL.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
            // This query adds a blank BZ_DYDJID column to each loaded row; the other handlers'
            // queries do not select it.
            vSQL.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,' ' as BZ_DYDJID,XLWBBJDMX_XDBZ,   ");
            vSQL.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
            vSQL.Add(" from XLWBBJDMX ");
            vSQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  and "
                + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", saveDRHH));
            vSQL.ParamByName("pWBBJDID").Value = wbbjdid;
            vSQL.ParamByName("pBJDID").Value = SELBJDID;
            DataSet vDataSet = vDatabase.OpenDataSet(vSQL);

            GetXLXHIDList(vDatabase, vSQL, true, ref modelIdList);
            GetXLGGIDList(vDatabase, vSQL, ref specIdList);
            GetDYDJIDList(vDatabase, vSQL, ref voltageIdList);

            // The steps run in a fixed order on the same DataSet, so each sees the previous one's
            // edits. The order is: extract the voltage grade, run the common parse, apply the
            // voltage grade map, then apply the model/spec or DXTH replacement.
            ExtractVoltageGrade(ref vDataSet);
            Analysis_Common(ref vDataSet, modelIdList, specIdList, voltageIdList);

            //备选标准产品中的型号调用“定型替换”功能
            ApplyVoltageGradeMap(ref vDataSet);
            // UseDxthEquivalentRules is passed through as is and chooses how ApplyGgXhOrDxth
            // replaces values.
            ApplyGgXhOrDxth(ref vDataSet, UseDxthEquivalentRules);

            // Here keyword XLYS assignment runs after all parsing, just before saving.
            if (xlxsbjpzxx.ExternalQuotePricePrecision.Equals("Y")) AssignXlysByKeyword(ref vDataSet);

            UpdateData(vDatabase, vSQL, wbbjdid, SELBJDID, vDataSet);
            btnCallBack_Click(null, null);
        }

        /// <summary>
        /// The rule set shown depends on the DRGZ page parameter. "BYDGZ" shows only rule 5 plus
        /// the two tools; any other value, missing included, shows rules 1 to 4 plus the tools.
        /// Keys "6" and "7" appear in both sets.
        /// </summary>
        protected void btnBJCPJX2_OnDropDown(object sender, EventArgs e)
        {
            SpecFormatRuleButton.Nodes.Clear();
            if (PageParam.GetRTrimString("DRGZ").Equals("BYDGZ"))
            {
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("5", "华启规则(基本型号_规格_电压等级_耐温等级_特性前缀)"));
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("6", "KV替换kV"));//KV替换kV
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("7", "电压等级替换"));
            }
            else
            {
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("1", "解析规则1(例：电力电缆,AC10kV,YJV,150,3,22,ZC,无阻水)"));
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("2", "解析规则2(例：低压电力电缆,YJV,铜,16/10,3+1芯,ZC,22,普通)"));
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("3", "解析规则3(例：控制电缆,KYJVP2,2.5,7,ZC,22)"));
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("4", "解析规则4(例：架空绝缘导线,AC10kV,JKLGYJ,70/10)"));
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("6", "KV替换kV"));//KV替换kV
                SpecFormatRuleButton.Nodes.Add(new gtTreeNode("7", "电压等级替换"));
            }
            MenuAreaUpdate();
        }

        /// <summary>
        /// Applies one of the rule-based product-text parsers to the checked rows, then normalises
        /// special voltages before saving.
        /// </summary>
        protected void btnBJCPJX2_MenuItemClick(object sender, string value)
        {
            // Key "7" opens the voltage replacement dialog and returns, so it needs no checked
            // rows.
            if (value.Equals("7"))
            {
                TPageParams vPageParams = new TPageParams();
                vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_DYDJTHList.aspx";
                vPageParams.Title = "电压等级替换";
                vPageParams.AddString("btnCallBack", this.btnCallBack.ClientID);
                OpenDialog(vPageParams);
                return;
            }

            if (QueryGrid.CheckedRows.Equals(""))
            {
                ShowMessage("请先勾选记录！"); return;
            }
            string saveDRHH = "";
            QueryGrid_Checked(ref saveDRHH);
            string wbbjdid = this.txtWBBJDID.Text.Trim();
            string SELBJDID = !PageParam.GetRTrimString("SELBJDID").Equals("") ? PageParam.GetRTrimString("SELBJDID") : " ";
            TDatabase vDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder vSQL = new SqlBuilder(vDatabase);
            vSQL.Clear();
            vSQL.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
            // Unlike the other two parse handlers, this query does not select XLWBBJDMX_XLYSID.
            vSQL.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
            vSQL.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,XLWBBJDMX_XDBZ,   ");
            vSQL.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
            vSQL.Add(" from XLWBBJDMX ");
            vSQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  and "
                + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", saveDRHH));
            vSQL.ParamByName("pWBBJDID").Value = wbbjdid;
            vSQL.ParamByName("pBJDID").Value = SELBJDID;
            DataSet vDataSet = vDatabase.OpenDataSet(vSQL);

            GetXLXHIDList(vDatabase, vSQL, true, ref modelIdList);
            GetXLGGIDList(vDatabase, vSQL, ref specIdList);
            GetDYDJIDList(vDatabase, vSQL, ref voltageIdList);

            switch (value)
            {
                // Keys "1" to "4" share Analysis_GWCP and differ only in the rule code, GWGZ1 to
                // GWGZ4. Key "5" uses Analysis_BYDCP with "BYDGZ", and key "6" is the KV to kV
                // replacement.
                case "1":
                    Analysis_GWCP(ref vDataSet, "GWGZ1", modelIdList, specIdList, voltageIdList); break;
                case "2":
                    Analysis_GWCP(ref vDataSet, "GWGZ2", modelIdList, specIdList, voltageIdList); break;
                case "3":
                    Analysis_GWCP(ref vDataSet, "GWGZ3", modelIdList, specIdList, voltageIdList); break;
                case "4":
                    Analysis_GWCP(ref vDataSet, "GWGZ4", modelIdList, specIdList, voltageIdList); break;
                case "5":
                    Analysis_BYDCP(ref vDataSet, "BYDGZ", modelIdList, specIdList, voltageIdList); break;
                //KV替换kV
                case "6":
                    Analysis_XH(ref vDataSet); break;
                default: break;
            }
            // NormalizeSpecialVoltage runs after every branch, the default case included, so even
            // an unmatched key still rewrites voltages before saving.
            NormalizeSpecialVoltage(ref vDataSet);

            UpdateData(vDatabase, vSQL, wbbjdid, SELBJDID, vDataSet);
            btnCallBack_Click(null, null);
            return;

        }

        #endregion


        #region 型号规格电压等效

        /// <summary>
        /// Node keys are replacement type codes, and the click handler forwards most of them
        /// unchanged as THLX.
        /// </summary>
        protected void btnXLBJDXDXYTH_OnDropDown(object sender, EventArgs e)
        {
            EquivalentReplaceButton.Nodes.Clear();
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("YCLGZ", "系统预处理等效规则"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("XHGGDYDJJQTH", "型号规格电压等级精确等效"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("XHGGJQTH", "型号规格精确等效"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("XHDYDJJQTH", "型号电压等级精确等效"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("XHZZDYDJJQTHDYDJ", "型号正则电压等级精确等效电压等级"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("DYDJJQTH", "电压等级精确等效"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("XHJQTH", "型号精确等效"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("XHZZTH", "型号正则等效"));
            EquivalentReplaceButton.Nodes.Add(new gtTreeNode("GGZZTH", "规格正则等效"));
            MenuAreaUpdate();
        }

        /// <summary>
        /// Only opens dialogs; no rows are read or saved here.
        /// </summary>
        protected void btnXLBJDXDXYTH_MenuItemClick(object sender, string ItemIndex)
        {
            TPageParams vPageParams = new TPageParams();

            //对话框进入后，当做浏览页面处理
            vPageParams.CallAction = TPageCallAction.pcaBrowse;

            switch (ItemIndex.Trim())
            {
                // "YCLGZ" opens a separate preprocessing rule list and passes no THLX. Every other
                // listed key opens the same mapping list with THLX set to the key itself; for
                // example, "XHJQTH" gives THLX=XHJQTH.
                case "YCLGZ":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDXYCLGZList.aspx"; break;
                case "XHGGDYDJJQTH":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "XHGGDYDJJQTH"); break;
                case "XHGGJQTH":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "XHGGJQTH"); break;
                case "XHDYDJJQTH":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "XHDYDJJQTH"); break;
                case "XHZZDYDJJQTHDYDJ":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "XHZZDYDJJQTHDYDJ"); break;
                case "DYDJJQTH":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "DYDJJQTH"); break;
                case "XHJQTH":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "XHJQTH"); break;
                case "XHZZTH":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "XHZZTH"); break;
                case "GGZZTH":
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDDXDZQDList.aspx";
                    vPageParams.AddString("THLX", "GGZZTH"); break;
                // An unlisted key returns without opening a dialog.
                default: return;
            }

            OpenDialog(vPageParams);
        }

        /// <summary>
        /// Clicking the button itself does nothing.
        /// </summary>
        protected void btnXLBJDXDXYTH_Click(object sender, EventArgs e)
        {

        }
        #endregion

        #region 型号调整
        /// <summary>
        /// "XHZZTH" is always listed. "X" (option setup) is added only when the system's FzrGh
        /// equals the current session user ID.
        /// </summary>
        protected void btnXHTZ_OnDropDown(object sender, EventArgs e)
        {
            ModelAdjustButton.Nodes.Clear();

            ModelAdjustButton.Nodes.Add(new gtTreeNode("XHZZTH", "型号正则替换"));

            //管理员权限
            if (SystemInfoUtils.GetSystem().FzrGh.Equals(CurSession.UserId))
            {
                ModelAdjustButton.Nodes.Add(new gtTreeNode("X", "选项配置"));
            }

            //型号规则设置
            DataSet vDataSet = GetXLWBBJDANXX("01");

            //没有可选项，则初始化规则
            if (vDataSet != null && vDataSet.Tables.Count > 0 && vDataSet.Tables[0].Rows.Count > 0)
            {
                Dictionary<string, string> DIC_ANXX = XLBJDUtils.GetAdjustmentRules("01");

                for (int i = 0; i < vDataSet.Tables[0].Rows.Count; i++)
                {
                    if (DIC_ANXX.ContainsKey(vDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim()))
                        ModelAdjustButton.Nodes.Add(new gtTreeNode(vDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim(),
                        DIC_ANXX[vDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim()]));
                }
            }
            else
            {
                Dictionary<string, string> DIC_ANXX = XLBJDUtils.GetModelDefaultRules();
                foreach (KeyValuePair<string, string> kvp in DIC_ANXX)
                {
                    ModelAdjustButton.Nodes.Add(new gtTreeNode(kvp.Key, kvp.Value));
                }
            }
            MenuAreaUpdate();
        }

        /// <summary>
        /// "XHZZTH" and "X" open dialogs and return. Other keys rework the model codes of the
        /// checked rows; key "7" hands the work to TZXH_7_Page.
        /// </summary>
        protected void btnXHTZ_MenuItemClick(object sender, string ItemIndex)
        {
            switch (ItemIndex)
            {
                case "XHZZTH":
                    TPageParams vPageParams = new TPageParams();
                    vPageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_XHZZTHList.aspx";
                    //对话框进入后，当做浏览页面处理
                    vPageParams.CallAction = TPageCallAction.pcaBrowse;
                    OpenDialog(vPageParams); return;
                case "X":
                    TPageParams vPageParams2 = new TPageParams();
                    vPageParams2.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDANXXList.aspx";
                    vPageParams2.CallAction = TPageCallAction.pcaBrowse;
                    vPageParams2.AddString("ANLX", "01");
                    // ANLX "01" matches the option type the dropdown reads, so options saved in
                    // this dialog change the next menu.
                    OpenDialog(vPageParams2); return;
                default: break;
            }

            // Key "7" skips the checked-row check and, further down, the save and refresh.
            // TZXH_7_Page still receives saveDRHH, which is whatever QueryGrid_Checked yields,
            // possibly with nothing ticked.
            if (ItemIndex != "7")
            {
                if (QueryGrid.CheckedRows.Equals(""))
                {
                    ShowMessage("请先勾选记录！"); return;
                }
            }

            string saveDRHH = "";
            QueryGrid_Checked(ref saveDRHH);
            string wbbjdid = this.txtWBBJDID.Text.Trim();
            string SELBJDID = !PageParam.GetRTrimString("SELBJDID").Equals("") ? PageParam.GetRTrimString("SELBJDID") : " ";
            TDatabase vDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder vSQL = new SqlBuilder(vDatabase);
            vSQL.Clear();
            vSQL.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
            vSQL.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
            vSQL.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,   ");
            // The OLD_ columns copy the current model, spec and voltage IDs at load time, so each
            // row carries its before-values beside the columns the normalisers edit.
            vSQL.Add("   XLWBBJDMX_XDBZ,XLWBBJDMX_XLXHID AS  OLD_XLXHID,XLWBBJDMX_XLGGID AS  OLD_XLGGID,XLWBBJDMX_DYDJID AS  OLD_DYDJID,   ");
            vSQL.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
            vSQL.Add(" from XLWBBJDMX ");
            vSQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and "
                + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", saveDRHH));
            vSQL.ParamByName("pWBBJDID").Value = wbbjdid;
            vSQL.ParamByName("pBJDID").Value = SELBJDID;
            DataSet vDataSet = vDatabase.OpenDataSet(vSQL);

            QuoteSettings xlxsbjpzxx = XLBJDUtils.GetQuoteConfigByMdId(100860043);

            // When ReplaceSubmitFlag is "Y", the reference model list is loaded for the JGBID and
            // JGCIDS page parameters. Otherwise it is emptied, so the prefix normalisers receive
            // an empty list.
            if (xlxsbjpzxx.ReplaceSubmitFlag == "Y")
                GetBJXHList(vDatabase, vSQL, PageParam.GetRTrimString("JGBID"), PageParam.GetRTrimString("JGCIDS"), ref lstBJXHList);
            else lstBJXHList.Clear();
            // modelIdList is loaded only when it is empty; an already filled list is reused as is.
            if (modelIdList.Count == 0)
                GetXLXHIDList(vDatabase, vSQL, true, ref modelIdList);

            // Most keys normalise one kind of model prefix against lstBJXHList. Key "5" removes
            // spaces from model codes, and key "6" replaces Chinese characters using modelIdList
            // instead.
            switch (ItemIndex)
            {
                case "0":
                    NormalizeNhPrefix(lstBJXHList, ref vDataSet); break;
                case "1":
                    NormalizeZrPrefix(lstBJXHList, ref vDataSet); break;
                case "2":
                    NormalizeZnPrefix(lstBJXHList, ref vDataSet); break;
                case "3":
                    NormalizeWdzPrefix(lstBJXHList, ref vDataSet); break;
                case "4":
                    NormalizeWdznPrefix(lstBJXHList, ref vDataSet); break;
                case "5":
                    RemoveModelCodeSpaces(lstBJXHList, ref vDataSet); break;
                case "6":
                    ReplaceChineseCharacters(modelIdList, ref vDataSet); break;
                case "8":
                    NormalizeNhToZcn(lstBJXHList, ref vDataSet); break;
                case "9":
                    NormalizeZrcPrefix(lstBJXHList, ref vDataSet); break;
                case "A":
                    NormalizeZrbPrefix(lstBJXHList, ref vDataSet); break;
                case "B":
                    NormalizeZraPrefix(lstBJXHList, ref vDataSet); break;
                case "C":
                    NormalizeZrnPrefix(lstBJXHList, ref vDataSet); break;
                case "D":
                    NormalizeZrnhPrefix(lstBJXHList, ref vDataSet); break;
                case "7":
                    TZXH_7_Page(saveDRHH); break;
                default: break;
            }
            if (ItemIndex != "7")
            {
                // When MeasureConvertProduct is "Y", UpdateXDBZ runs after the adjustment and
                // before saving, so it works on the already adjusted rows.
                if (xlxsbjpzxx.MeasureConvertProduct.Equals("Y")) UpdateXDBZ(ref vDataSet); //计量调整后参数

                UpdateData(vDatabase, vSQL, wbbjdid, SELBJDID, vDataSet);
                btnCallBack_Click(null, null);
            }

        }
        #endregion

    }
}
