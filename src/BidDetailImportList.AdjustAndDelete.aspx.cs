/*
 * Handles the toolbar actions of the imported detail grid: rewriting model and spec values on
 * checked rows, deleting rows, clearing filters, and starting the matching and import actions. The
 * rewrite handlers share one shape. They require checked rows and read those XLWBBJDMX rows, keyed
 * by WBBJDID, BJDID and the DRHH list, into a DataSet. They pass it by ref through a chain of rule
 * methods, optionally run UpdateXDBZ, save with UpdateData, and reload the grid through
 * btnCallBack_Click. Which rules run, and in what order, comes from XLWBBJDANXX rows for category
 * "01" (btnXHTZ_Click) or "02" (the btnGGTZ handlers), with built-in defaults when none are
 * configured. The page-level lists lstBJXHList and modelIdList are shared inputs to the "01"
 * rules.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Newtonsoft.Json;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 外部报价单 - 明细
    /// </summary>
    public partial class BidDetailImportList : BraraRia.N_MODEL.Page.OperationBase
    {
        /// <summary>
        /// Applies the "01" rule chain to the checked rows. The rows are read once into P_DataSet,
        /// and each rule edits that set in memory. A single UpdateData near the end saves the
        /// combined result, except that rule "7" also saves and runs TZXH_7_SQL partway through.
        /// Without checked rows only a prompt is shown, and nothing is read or written.
        /// </summary>
        protected void btnXHTZ_Click(object sender, EventArgs e)
        {
            // CheckedRows is tested as a raw string here; QueryGrid_Checked then turns the checked
            // rows into the DRHH value list that GetWhereEqual places in the WHERE clause.
            if (this.QueryGrid.CheckedRows.Equals(""))
            {
                ShowMessage("请先勾选记录！");
            }
            else
            {
                string chkvalues = "";
                this.QueryGrid_Checked(ref chkvalues);
                string wbbjdid = this.txtWBBJDID.Text.Trim();
                // An empty SELBJDID is replaced by a single space. Every handler in this class
                // does the same, so reads, updates and deletes all filter on the same BJDID value.
                string bjdid = this.PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : this.PageParam.GetRTrimString("SELBJDID");

                TDatabase DB = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(DB);
                // SQL_1 keeps this select unchanged so it can be reopened after rule "7" below.
                // SQL is the separate builder passed to GetXLXHIDList, GetBJXHList, UpdateData and
                // TZXH_7_SQL.
                SqlBuilder SQL_1 = new SqlBuilder(DB);
                SQL_1.Clear();
                SQL_1.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
                SQL_1.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
                SQL_1.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,   ");
                // XLXHID, XLGGID and DYDJID are selected a second time under OLD_ aliases, so each
                // row carries the values as read next to the columns the rules may rewrite.
                SQL_1.Add("   XLWBBJDMX_XDBZ,XLWBBJDMX_XLXHID AS  OLD_XLXHID,XLWBBJDMX_XLGGID AS  OLD_XLGGID,XLWBBJDMX_DYDJID AS  OLD_DYDJID,   ");
                SQL_1.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
                SQL_1.Add(" from XLWBBJDMX ");
                SQL_1.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", chkvalues));

                SQL_1.ParamByName("pWBBJDID").Value = wbbjdid;
                SQL_1.ParamByName("pBJDID").Value = bjdid;
                DataSet P_DataSet = DB.OpenDataSet(SQL_1);

                // These are the configured rule rows for category "01", and their row order is the
                // order the rules run in. A null set, a set with no tables or an empty table
                // switches to the built-in defaults further down.
                DataSet resultDataSet = GetXLWBBJDANXX("01");

                QuoteSettings szModel = XLBJDUtils.GetQuoteConfigByMdId(100860043);

                // modelIdList is filled only when it is empty, so a list already held by this page
                // instance is reused. Within this handler only rule "6" receives it.
                if (modelIdList.Count == 0) GetXLXHIDList(DB, SQL, true, ref modelIdList);

                //配置允许时加载报价型号列表，否则清空
                if (szModel.ReplaceSubmitFlag == "Y")
                    GetBJXHList(DB, SQL, PageParam.GetRTrimString("JGBID"), PageParam.GetRTrimString("JGCIDS"), ref lstBJXHList);
                else
                    lstBJXHList.Clear();

                // isExist picks between the configured and default paths and also decides, after
                // the rules, whether TZXH_7_SQL still has to run.
                bool isExist = resultDataSet != null && resultDataSet.Tables.Count > 0 && resultDataSet.Tables[0].Rows.Count > 0;
                if (isExist)
                {
                    // Each configured code runs at most one rule, and a code repeated in the list
                    // runs its rule again. Codes with no branch, including a lone "N", are skipped
                    // without error.
                    for (int i = 0; i < resultDataSet.Tables[0].Rows.Count; i++)
                    {
                        if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("0"))
                        {
                            NormalizeNhPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("1"))
                        {
                            NormalizeZrPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("2"))
                        {
                            NormalizeZnPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("3"))
                        {
                            NormalizeWdzPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("4"))
                        {
                            NormalizeWdznPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("5"))
                        {
                            RemoveModelCodeSpaces(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("6"))
                        {
                            // Rule "6" is the only rule given modelIdList instead of lstBJXHList.
                            ReplaceChineseCharacters(this.modelIdList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("8"))
                        {
                            NormalizeNhToZcn(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("9"))
                        {
                            NormalizeZrcPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("A"))
                        {
                            NormalizeZrbPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("B"))
                        {
                            NormalizeZraPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("C"))
                        {
                            NormalizeZrnPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("D"))
                        {
                            NormalizeZrnhPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("E"))
                        {
                            NormalizeWdzToWdzb(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("F"))
                        {
                            NormalizeWdzcToWdzb(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("G"))
                        {
                            NormalizeNPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("H"))
                        {
                            NormalizeZrAPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("I"))
                        {
                            NormalizeZrBPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("J"))
                        {
                            NormalizeZrCPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("K"))
                        {
                            NormalizeWdPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("L"))
                        {
                            NormalizeNhaPrefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("M"))
                        {
                            NormalizeWdzb2Prefix(this.lstBJXHList, ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Contains("N") && resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Length > 1)//自定义替换型号
                        {
                            // Any code longer than one character that contains "N" is passed whole
                            // to ApplyDatabaseModelMapping. Single-character codes are tested
                            // first, so "N1" reaches this branch while "N" alone matches nothing.
                            ApplyDatabaseModelMapping(this.lstBJXHList, resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim(), ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("7"))
                        {
                            //替换完校验同步
                            if (szModel.MeasureConvertProduct.Equals("Y"))
                                UpdateXDBZ(ref P_DataSet);

                            // Rule "7" saves the rows processed so far and runs TZXH_7_SQL on the
                            // same DRHH list. It then reopens SQL_1, so later rules start from the
                            // stored rows. For example, with codes "0","7","3", rule 0 is saved
                            // here, then rule 3 works on the reloaded rows and is saved by the
                            // final UpdateData.
                            this.UpdateData(DB, SQL, wbbjdid, bjdid, P_DataSet);
                            TZXH_7_SQL(DB, SQL, wbbjdid, bjdid, chkvalues);
                            // Reassigning P_DataSet drops the in-memory edits, which is why
                            // UpdateData has to run before this reload.
                            P_DataSet = DB.OpenDataSet(SQL_1);
                        }
                    }
                }
                else
                {
                    // With no configured rows the default dictionary drives the chain. Each key is
                    // checked by independent ifs, so a key runs at most one rule, in the
                    // dictionary's enumeration order. Keys other than 0–4, 8, 9 and A–D, including
                    // "5", "6" and "7", run nothing.
                    Dictionary<string, string> resultDictionary = XLBJDUtils.GetModelDefaultRules();
                    foreach (KeyValuePair<string, string> kvp in resultDictionary)
                    {
                        if (kvp.Key.Equals("0")) { NormalizeNhPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("1")) { NormalizeZrPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("2")) { NormalizeZnPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("3")) { NormalizeWdzPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("4")) { NormalizeWdznPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("8")) { NormalizeNhToZcn(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("9")) { NormalizeZrcPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("A")) { NormalizeZrbPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("B")) { NormalizeZraPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("C")) { NormalizeZrnPrefix(this.lstBJXHList, ref P_DataSet); }
                        if (kvp.Key.Equals("D")) { NormalizeZrnhPrefix(this.lstBJXHList, ref P_DataSet); }
                    }
                }
                //型号正则替换
                ApplyModelRegexMap(ref P_DataSet);
                //替换完校验同步
                if (szModel.MeasureConvertProduct.Equals("Y"))
                    UpdateXDBZ(ref P_DataSet);

                // Both paths end here. The regex map and the optional XDBZ sync run once on the
                // final rows, and then UpdateData writes them back.
                this.UpdateData(DB, SQL, wbbjdid, bjdid, P_DataSet);
                // On the default path TZXH_7_SQL runs after the save. On the configured path it
                // runs only where a "7" code appears, so a configuration without "7" never calls
                // it.
                if (!isExist)
                {
                    TZXH_7_SQL(DB, SQL, wbbjdid, bjdid, chkvalues);
                }

                // Reloads the grid after the save so it shows the stored values.
                this.btnCallBack_Click(null, null);
            }
        }

        /// <summary>
        /// Rebuilds SpecAdjustButton's menu every time it drops down. The node keys added here are
        /// the ItemIndex values btnGGTZ_MenuItemClick branches on: "GGZZTH" and "G" open dialogs,
        /// and the rule codes run single rules.
        /// </summary>
        protected void btnGGTZ_OnDropDown(object sender, EventArgs e)
        {
            // Maps category "02" codes to menu labels. It both filters which configured codes
            // appear and supplies their text.
            Dictionary<string, string> TZ_ANXX_DIC = XLBJDUtils.GetAdjustmentRules("02");
            this.SpecAdjustButton.Nodes.Clear();
            //添加规格正则替换
            this.SpecAdjustButton.Nodes.Add(new gtTreeNode("GGZZTH", "规格正则替换"));
            //负责人添加选项配置菜单
            if (SystemInfoUtils.GetSystem().FzrGh.Equals(CurSession.UserId))
            {
                this.SpecAdjustButton.Nodes.Add(new gtTreeNode("G", "选项配置"));
            }
            DataSet resultDataSet = GetXLWBBJDANXX("02");

            if (resultDataSet != null && resultDataSet.Tables.Count > 0 && resultDataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < resultDataSet.Tables[0].Rows.Count; i++)
                {
                    // A configured code shows up only if this dictionary also has it, so a code
                    // needs both an XLWBBJDANXX row and a label to become a menu entry.
                    if (TZ_ANXX_DIC.ContainsKey(resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim()))
                    {
                        this.SpecAdjustButton.Nodes.Add(new gtTreeNode(resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim(), TZ_ANXX_DIC[resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim()]));
                    }
                }
            }
            else
            {
                Dictionary<string, string> resultDictionary = new Dictionary<string, string>();
                resultDictionary = XLBJDUtils.GetSpecDefaultRules();

                // With no configured rows every default spec rule becomes an entry, in the
                // dictionary's enumeration order.
                foreach (KeyValuePair<string, string> kvp in resultDictionary)
                {
                    this.SpecAdjustButton.Nodes.Add(new gtTreeNode(kvp.Key, kvp.Value));
                }
            }
            MenuAreaUpdate();
        }

        /// <summary>
        /// Handles one menu choice. "GGZZTH" and "G" only open dialogs and touch no rows. Any other
        /// key applies just the one matching spec rule to the checked rows and saves. A key with no
        /// branch, such as "5", still goes through the optional XDBZ sync and UpdateData with the
        /// rows unchanged.
        /// </summary>
        protected void btnGGTZ_MenuItemClick(object sender, string ItemIndex)
        {
            // szModel is read before branching, so it is loaded even for the two dialog-only
            // choices.
            QuoteSettings szModel = XLBJDUtils.GetQuoteConfigByMdId(100860043);
            if (ItemIndex.Equals("GGZZTH"))
            {
                TPageParams P_Param = new TPageParams();
                P_Param.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_GGZZTHList.aspx";
                this.OpenDialog(P_Param);
            }
            else if (ItemIndex.Equals("G"))
            {
                TPageParams P_Param = new TPageParams();
                P_Param.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDANXXList.aspx";
                // The configuration dialog opens in AddNew mode with ANLX set to "02", the
                // category code the spec rule lookups in this class use.
                P_Param.CallAction = TPageCallAction.AddNew;
                P_Param.AddString("ANLX", "02");
                this.OpenDialog(P_Param);
            }
            else
            {
                if (this.QueryGrid.CheckedRows.Equals(""))
                {
                    ShowMessage("请先勾选记录！");
                }
                else
                {
                    string chkvalues = "";
                    this.QueryGrid_Checked(ref chkvalues);
                    string wbbjdid = this.txtWBBJDID.Text.Trim();
                    // Uses the same BJDID space substitution as the other handlers, so this read
                    // and the later UpdateData target the same rows.
                    string bjdid = this.PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : this.PageParam.GetRTrimString("SELBJDID");

                    TDatabase DB = TContextDatabases.GetDatabase("DBERP");
                    SqlBuilder SQL = new SqlBuilder(DB);
                    SQL.Clear();
                    SQL.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
                    SQL.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
                    SQL.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,   ");
                    SQL.Add("   XLWBBJDMX_XDBZ,XLWBBJDMX_XLXHID AS  OLD_XLXHID,XLWBBJDMX_XLGGID AS  OLD_XLGGID,XLWBBJDMX_DYDJID AS  OLD_DYDJID,   ");
                    SQL.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
                    SQL.Add(" from XLWBBJDMX ");
                    SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", chkvalues));

                    SQL.ParamByName("pWBBJDID").Value = wbbjdid;
                    SQL.ParamByName("pBJDID").Value = bjdid;
                    // SQL is used both to read these rows and, below, as the builder passed to
                    // UpdateData.
                    DataSet P_DataSet = DB.OpenDataSet(SQL);

                    // Only one rule runs per click. No XLJGU007 pass follows it, unlike in
                    // btnGGTZ_Click.
                    if (ItemIndex.Equals("1"))
                    {
                        ExtractNumericSpec(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("2"))
                    {
                        PrefixUnitFactors(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("3"))
                    {
                        ReplaceLetterXWithAsterisk(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("6"))
                    {
                        ReplaceLetterXWithTimes(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("4"))
                    {
                        RemoveTrailingZeroDecimal(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("7"))
                    {
                        RemoveMillimeterUnits2(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("8"))
                    {
                        NormalizeSpecifications(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("9"))
                    {
                        RemoveSpecificationSpaces(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("A"))
                    {
                        FullWidthBracketsToAscii(ref P_DataSet);
                    }
                    else if (ItemIndex.Equals("B"))
                    {
                        ReplaceXinWithMultiplier(ref P_DataSet);
                    }

                    //替换完校验同步
                    if (szModel.MeasureConvertProduct.Equals("Y"))
                        UpdateXDBZ(ref P_DataSet);

                    this.UpdateData(DB, SQL, wbbjdid, bjdid, P_DataSet);
                    this.btnCallBack_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Applies the "02" chain to the checked rows. It uses the configured codes in row order,
        /// or a fixed default sequence, then a final pass chosen by the XLJGU007 option, then the
        /// optional XDBZ sync and the save. Without checked rows only a prompt is shown.
        /// </summary>
        protected void btnGGTZ_Click(object sender, EventArgs e)
        {
            // szModel is read even when no rows are checked and the handler only shows a prompt.
            QuoteSettings szModel = XLBJDUtils.GetQuoteConfigByMdId(100860043);

            if (this.QueryGrid.CheckedRows.Equals(""))
            {
                ShowMessage("请先勾选记录！");
            }
            else
            {
                string chkvalues = "";
                this.QueryGrid_Checked(ref chkvalues);
                // The option is read before any rows load. Only the value "B" selects
                // ReplaceTimesWithAsterisk at the end; any other value, an empty one included,
                // selects ReplaceAsteriskWithTimes.
                string JLGZ_007Val = base.GetOption(102579000, "XLJGU007");
                string wbbjdid = this.txtWBBJDID.Text.Trim();
                string bjdid = this.PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : this.PageParam.GetRTrimString("SELBJDID");

                TDatabase DB = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(DB);
                SQL.Clear();
                SQL.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
                SQL.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
                SQL.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,   ");
                SQL.Add("   XLWBBJDMX_XDBZ,XLWBBJDMX_XLXHID AS  OLD_XLXHID,XLWBBJDMX_XLGGID AS  OLD_XLGGID,XLWBBJDMX_DYDJID AS  OLD_DYDJID,   ");
                SQL.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
                SQL.Add(" from XLWBBJDMX ");
                SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", chkvalues));

                SQL.ParamByName("pWBBJDID").Value = wbbjdid;
                SQL.ParamByName("pBJDID").Value = bjdid;
                DataSet P_DataSet = DB.OpenDataSet(SQL);

                DataSet resultDataSet = GetXLWBBJDANXX("02");

                if (resultDataSet != null && resultDataSet.Tables.Count > 0 && resultDataSet.Tables[0].Rows.Count > 0)
                {
                    // Configured codes run in row order. "5" and unknown codes are skipped, and a
                    // repeated code runs its rule again on the already changed rows.
                    for (int i = 0; i < resultDataSet.Tables[0].Rows.Count; i++)
                    {
                        if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("1"))
                        {
                            ExtractNumericSpec(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("2"))
                        {
                            PrefixUnitFactors(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("3"))
                        {
                            ReplaceLetterXWithAsterisk(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("4"))
                        {
                            RemoveTrailingZeroDecimal(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("6"))
                        {
                            ReplaceLetterXWithTimes(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("7"))
                        {
                            RemoveMillimeterUnits2(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("8"))
                        {
                            NormalizeSpecifications(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("9"))
                        {
                            RemoveSpecificationSpaces(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("A"))
                        {
                            FullWidthBracketsToAscii(ref P_DataSet);
                        }
                        else if (resultDataSet.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim().Equals("B"))
                        {
                            ReplaceXinWithMultiplier(ref P_DataSet);
                        }
                    }
                }
                else
                {
                    // This is the default sequence when nothing is configured: eight rules,
                    // leaving out FullWidthBracketsToAscii and ReplaceXinWithMultiplier. Each rule
                    // sees the previous one's output, so reordering these calls can change the
                    // saved values.
                    RemoveMillimeterUnits2(ref P_DataSet);
                    RemoveSpecificationSpaces(ref P_DataSet);
                    NormalizeSpecifications(ref P_DataSet);
                    ReplaceLetterXWithAsterisk(ref P_DataSet);
                    ReplaceLetterXWithTimes(ref P_DataSet);
                    ExtractNumericSpec(ref P_DataSet);
                    PrefixUnitFactors(ref P_DataSet);
                    RemoveTrailingZeroDecimal(ref P_DataSet);
                }
                // This pass follows both the configured and default paths, so whatever it rewrites
                // is the last change before saving.
                if (JLGZ_007Val.Equals("B"))
                {
                    ReplaceTimesWithAsterisk(ref P_DataSet);
                }
                else
                {
                    ReplaceAsteriskWithTimes(ref P_DataSet);
                }
                //替换完校验同步
                if (szModel.MeasureConvertProduct.Equals("Y"))
                    UpdateXDBZ(ref P_DataSet);

                // Unlike btnXHTZ_Click, no regex map or TZXH_7_SQL step runs here. The rows go
                // straight from the rules to the save.
                this.UpdateData(DB, SQL, wbbjdid, bjdid, P_DataSet);


                this.btnCallBack_Click(null, null);
            }
        }

        /// <summary>
        /// Deletes detail rows for the current WBBJDID and BJDID. Checked rows take priority. With
        /// none checked, only the grid's selected row is deleted, and with no selection either, a
        /// prompt is shown and the method returns before touching the database.
        /// </summary>
        protected void btnDELETE_Click(object sender, EventArgs e)
        {
            string chkvalues = "";
            // The emptiness test uses the list QueryGrid_Checked builds, not CheckedRows, so the
            // fallback depends on that list being empty.
            this.QueryGrid_Checked(ref chkvalues);
            if (chkvalues.Equals(""))
            {
                if (QueryGrid.SelectedIndex > -1)
                {
                    // The selected row's DRHH is read through NewRows at SelectedIndex and
                    // trimmed, giving a one-value list for GetWhereEqual below.
                    chkvalues = this.QueryGrid.GetValueByFieldName("XLWBBJDMX_DRHH", QueryGrid.NewRows[this.QueryGrid.SelectedIndex]).Trim();
                }
                else
                {
                    ShowMessage("请选择需要删除的记录！");
                    return;
                }
            }

            string wbbjdid = this.txtWBBJDID.Text.Trim();
            string bjdid = this.PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : this.PageParam.GetRTrimString("SELBJDID");

            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DB);
            SQL.Clear();
            SQL.Add(" delete from XLWBBJDMX where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", chkvalues));
            SQL.ParamByName("pWBBJDID").Value = wbbjdid;
            SQL.ParamByName("pBJDID").Value = bjdid;
            // The delete runs at once; this handler asks for no confirmation.
            DB.ExecSQL(SQL);
            // Clearing CheckedRows keeps the deleted DRHH values from staying checked when the
            // grid reloads.
            this.QueryGrid.CheckedRows = "";
            this.btnCallBack_Click(null, null);
        }

        /// <summary>
        /// Empties all eight filter inputs, then reloads, so the refresh runs with no filter values
        /// set.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            this.ModelCombo.SelectedValue = "";
            this.StandardCombo.SelectedValue = "";
            this.VoltageLevelCombo.SelectedValue = "";
            this.ColorCombo.SelectedValue = "";
            this.UnitCombo.SelectedValue = "";
            this.ProductNameBox.Text = "";
            this.CatalogCodeBox.Text = "";
            this.ResultFilterCombo.SelectedValue = "";
            this.btnCallBack_Click(null, null);
        }

        protected void btnXHGG_Click(object sender, EventArgs e)
        {
            // Matching runs first, and the reload after it shows the rows as matching left them.
            SelectMatchForXLXHIDAndXLGGID();
            this.btnCallBack_Click(null, null);
        }

        protected void btnXHGG_MenuItemClick(object sender, string ItemIndex)
        {
            // int.Parse throws on a non-numeric ItemIndex. Only index 0 has an action, which opens
            // the dialog in AddNew mode; other numbers do nothing.
            int idx = int.Parse(ItemIndex);
            switch (idx)
            {
                case 0:
                    TPageParams P_Param = new TPageParams();
                    P_Param.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_TDGXWHList.aspx";
                    P_Param.CallAction = TPageCallAction.AddNew;
                    this.OpenDialog(P_Param);
                    break;
            }
        }

        protected void btnBZDY_Click(object sender, EventArgs e)
        {
            // Passes false and the page's JGBID. Menu item 0 makes the same call with true.
            // Neither path reloads the grid here, unlike btnXHGG_Click.
            SelectMatchForXLBZIDAndDYDJID(false, this.PageParam.GetRTrimString("JGBID"));
        }

        protected void btnBZDY_MenuItemClick(object sender, string ItemIndex)
        {
            int idx = int.Parse(ItemIndex);
            switch (idx)
            {
                case 0:
                    SelectMatchForXLBZIDAndDYDJID(true, this.PageParam.GetRTrimString("JGBID"));
                    break;
            }
        }

        protected void btnPPXLWL_Click(object sender, EventArgs e)
        {
            // Delegates to SelectMatchForXLWL with no arguments and no grid reload afterwards.
            SelectMatchForXLWL();
        }

        protected void btnDRBJDMX_MenuItemClick(object sender, string ItemIndex)
        {
            // int.Parse throws on a non-numeric ItemIndex, and indexes other than 0 do nothing.
            int idx = int.Parse(ItemIndex);
            switch (idx)
            {
                case 0:
                    // ImportCheckField is set to "Y" before btnDRBJDMX_Click is called with null
                    // arguments, so the flag is already in place when that handler runs. It is not
                    // reset here.
                    this.ImportCheckField.Value = "Y";
                    this.btnDRBJDMX_Click(null, null);
                    break;
            }
        }
    }
}
