/*
 * Handles toolbar and dialog actions of the quote bill page and reads item prices from the
 * XLXSJGBMX price table rows. GetFromJGB finds one row by the XLXHID, XLGGID, XLBZID and DYDJ
 * keys, either in one price table or in the JGCIDS set. It returns sCPJJ and sJJ from that row and
 * derives sCLCB according to the header's XLXSJGB_TJYS value, calling GetSYJGBCLCB when the row
 * points to another row through XLXSJGBMX_SYXH. IsExist checks whether a row with the same keys
 * already exists. The drop-down handlers enable menu nodes based on the workflow step of the
 * XLXSBJYLZD rows for the current BJDID and on quote settings. The click handlers open dialog
 * pages and pass btnRefresh1 or btnReLoad so this page can reload afterwards.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_PUBLIC;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPROAS.SysData;
using BraraRia.N_WORKFLOW.TWorkflow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraraRia.SalesQuote
{
    public partial  class XLBJDInfo : BDOBillBase
    {
        protected void btnBJFK_Click(object sender, System.EventArgs e)
        {
            // The category lookup result is only used in the fallback branch below, where its
            // QuoteCode is passed as BJBM.
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            TDatabase oDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDatabase);
            // Looks for an ACTIVEMODULE entry whose AMSTDMD equals 100860046. Ordering by AMID
            // makes the lowest AMID win when several entries match.
            oSQL.Add(" select AMID,AMNAME from ACTIVEMODULE ");
            oSQL.Add(" where AMSTDMD=100860046 ");
            oSQL.Add(" order by AMID ");
            DataSet OpenDS = oDatabase.OpenDataSet(oSQL);
            if (OpenDS.Tables[0].Rows.Count > 0)
            {
                string sModuleId = OpenDS.Tables[0].Rows[0][0].ToString().Trim();

                string sPageURL = "../components/";
                // The page URL is built as "../components/" + ClassId + "/" + PageFile. For
                // example, ClassId "N_X" and PageFile "A.aspx" give "../components/N_X/A.aspx".
                ModuleInfo moduleInfo = MacInfoUtils.GetModuleInfo(CMISproConvert.StrToInt(sModuleId));
                if (moduleInfo != null && moduleInfo.MacInfo != null)
                {
                    sPageURL += moduleInfo.MacInfo.ClassId + "/" + moduleInfo.PageFile;
                }
                else
                {
                    // If the module or its MacInfo cannot be resolved, the click does nothing and
                    // no dialog is opened.
                    return;
                }
                OpenModuleDialogPage(CMISproConvert.StrToInt(sModuleId), sPageURL, new string[] { "BJDID=" + txtBJDID.Text.Trim() });
            }
            else
            {
                // If no ACTIVEMODULE entry matches, the default CXBJDList.aspx page is opened
                // under module 100860046, with the bill id and the category's quote code as
                // parameters.
                TPageParams pageParams = new TPageParams();
                pageParams.UrlPath = "CXBJDList.aspx";
                pageParams.AddString("BJDID", txtBJDID.Text.Trim());
                pageParams.AddString("BJBM", oBJFLXX.QuoteCode);

                // Client-side callback that clicks btnReLoad by its ClientID. This makes the page
                // run btnReLoad_Click after the dialog calls back, so its changes show up here.
                string OnDialogCallBackFun = "function CallBackFun() {document.getElementById('" + btnReLoad.ClientID + "').click();}";
                OpenModuleDialogWithCallBack(100860046, pageParams, "CallBackFun", OnDialogCallBackFun);
            }
        }

        protected void btnReLoad_Click(object sender, System.EventArgs e)
        {
            // Runs the full reload sequence after a dialog callback. Query-string values are read
            // again first, because LoadRecord depends on them.
            InitQueryString();
            // The state is set to Normal before loading and before SetControlState, so the
            // controls leave any edit mode they were in when the dialog opened.
            ControlState = TControlState.Normal;
            LoadRecord();
            RefreshForm();
            SetControlState();
            SetComboxItems();
            // The menu and form areas are redrawn last, after all state and combo items are
            // updated.
            MenuAreaUpdate();
            FormAreaUpdate();
        }

        /// <summary>
        /// 取物料价格表中成交价、标准价（成本价）
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sST"></param>
        /// <param name="sDYDJ"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sJGCIDS"></param>
        /// <param name="bHSBZ"></param>
        /// <param name="sBJU018"></param>
        /// <param name="sCPJJ"></param>
        /// <param name="sJJ"></param>
        /// <param name="sCLCB"></param>
        public static void GetFromJGB(string sXLXHID, string sXLGGID,
            string sST, string sDYDJ, string sJGBID, string sJGCIDS, bool bHSBZ, string sBJU018,
            ref string sCPJJ, ref string sJJ, ref string sCLCB)
        {
            // An empty sDYDJ is replaced with a single space. The query compares
            // isnull(XLXSJGBMX_DYDJID,' '), so rows with a null DYDJID match only when the
            // parameter is " ".
            sDYDJ = sDYDJ.Equals("") ? " " : sDYDJ;

            TDatabase oDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDatabase);
            oSQL.Add(" select XLXSJGBMX_HSBJ,XLXSJGBMX_HSJJ,XLXSJGBMX_WSBJ,XLXSJGBMX_WSJJ,XLXSJGBMX_HSBJM,XLXSJGBMX_HSJJM,XLXSJGBMX_WSBJM,XLXSJGBMX_WSJJM,XLXSJGBMX_JLDW,XLXSJGB_TJYS,XLXSJGB_JGBIDS,XLXSJGBMX_SYXH ");
            oSQL.Add(" from XLXSJGBMX ");
            // A non-empty sJGCIDS switches the header join to XLXSJGB_MXBH 'JGC' and filters by
            // the JGCIDS set. Otherwise the join uses 'JGB' and the single sJGBID is matched.
            if (!sJGCIDS.Trim().Equals(""))
                oSQL.Add(" left join XLXSJGB on XLXSJGB_MXBH='JGC' and XLXSJGB_JGBID=XLXSJGBMX_JGBID");
            else
            {
                oSQL.Add(" left join XLXSJGB on XLXSJGB_MXBH='JGB' and XLXSJGB_JGBID=XLXSJGBMX_JGBID");
            }
            oSQL.Add(" where XLXSJGBMX_XLXHID=:pTZ and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pBZ and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJ");
            if (!sJGCIDS.Trim().Equals(""))
                oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS.Trim()));
            else
            {
                oSQL.Add("   and XLXSJGBMX_JGBID = :pJGBID ");
                oSQL.ParamByName("pJGBID").Value = sJGBID.Trim();
            }
            // Ordering by JGBID, then XH, decides which row is Rows[0] when several price tables
            // or entries match. Only that first row is used below.
            oSQL.Add(" order by XLXSJGBMX_JGBID,XLXSJGBMX_XH");
            oSQL.ParamByName("pTZ").Value = sXLXHID;
            oSQL.ParamByName("pXLGGID").Value = sXLGGID;
            oSQL.ParamByName("pBZ").Value = sST;
            oSQL.ParamByName("pDYDJ").Value = sDYDJ;
            DataSet OpenDS = oDatabase.OpenDataSet(oSQL);
            if (OpenDS.Tables[0].Rows.Count > 0)
            {
                string sJLDW = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_JLDW"].ToString().Trim();
                // The M-suffixed price columns are used only when sBJU018 is "Y" and the row's
                // upper-cased unit is in XLBJDUtils.MeterEquivalentUnits. For example, "m" becomes
                // "M" before the check. In every other case the plain columns are used.
                if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(sJLDW.ToUpper()))
                {
                    // bHSBZ picks the HS column pair, otherwise the WS pair. sCPJJ always takes
                    // the BJ column and sJJ the JJ column of the same set.
                    if (bHSBZ)//含税
                    {
                        sJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim();
                        sCPJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJM"].ToString().Trim();
                    }
                    else
                    {
                        sJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim();
                        sCPJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJM"].ToString().Trim();
                    }
                }
                else
                {
                    if (bHSBZ)//含税
                    {
                        sJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim();
                        sCPJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJ"].ToString().Trim();
                    }
                    else
                    {
                        sJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim();
                        sCPJJ = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJ"].ToString().Trim();
                    }
                }
                // sCLCB depends on the header's TJYS value. With "0" or "1" the row's own JJ
                // column is used, or the row it points to. With "2" it comes from the statistics
                // price tables. With "3" it is computed by a formula. Any other value leaves sCLCB
                // as the caller passed it.
                if (OpenDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("0") 
                    || OpenDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("1"))
                {
                    // An SYXH of 0 means the cost is taken from this row's own JJ column, using
                    // the same unit and HS/WS choice as above.
                    if (CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_SYXH"].ToString().Trim()) == 0)
                    {
                        if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(sJLDW.ToUpper()))
                        {
                            if (bHSBZ)
                            {
                                sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim();
                            }
                            else
                            {
                                sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim();
                            }
                        }
                        else
                        {
                            if (bHSBZ)
                            {
                                sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim();
                            }
                            else
                            {
                                sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim();
                            }
                        }
                    }
                    else
                    {
                        // A non-zero SYXH is passed to GetSYJGBCLCB as the XH to look up within
                        // the same JGBID or JGCIDS scope. If that lookup finds nothing usable,
                        // sCLCB keeps the value it had.
                        GetSYJGBCLCB(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_SYXH"].ToString().Trim(), sJGBID, sJGCIDS, bHSBZ, sBJU018, ref sCLCB);
                    }
                }
                else if (OpenDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("2"))
                {
                    // For TJYS "2", the header's XLXSJGB_JGBIDS lists the price tables to search.
                    // Their rows with the same item keys are queried, ordered by JGBID.
                    string sJGBIDS = OpenDS.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim();//取统计方案中的价格表 

                    oSQL.Clear();
                    oSQL.Add("select XLXSJGBMX_JGBID,XLXSJGBMX_HSJJ,XLXSJGBMX_WSJJ,XLXSJGBMX_HSJJM,XLXSJGBMX_WSJJM,XLXSJGBMX_JLDW ");
                    oSQL.Add("from XLXSJGBMX ");
                    // The JGBIDS value is turned into a condition by
                    // CMISproDataBase.GetWhereEqual, while the item keys stay bound parameters.
                    oSQL.Add("where " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBIDS));
                    oSQL.Add(" and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pXLBZID and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJID");
                    oSQL.Add(" order by XLXSJGBMX_JGBID");
                    oSQL.ParamByName("pXLXHID").Value = sXLXHID;
                    oSQL.ParamByName("pXLGGID").Value = sXLGGID;
                    oSQL.ParamByName("pXLBZID").Value = sST;
                    // sDYDJ already had an empty value replaced at the top. Trimming here also
                    // maps an all-blank value to " ", which can differ from the untrimmed value
                    // used in the first query.
                    oSQL.ParamByName("pDYDJID").Value = sDYDJ.Trim().Equals("") ? " " : sDYDJ.Trim();
                    DataSet oDS = oDatabase.OpenDataSet(oSQL);
                    if (oDS.Tables[0].Rows.Count > 0)
                    {
                        // The unit check uses the statistics row's own XLXSJGBMX_JLDW, not the
                        // unit of the first row.
                        string sStatJLDW = oDS.Tables[0].Rows[0]["XLXSJGBMX_JLDW"].ToString().Trim();
                        if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(sStatJLDW.ToUpper()))
                        {
                            if (bHSBZ)
                            {
                                sCLCB = oDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim();
                            }
                            else
                            {
                                sCLCB = oDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim();
                            }
                        }
                        else
                        {
                            if (bHSBZ)
                            {
                                sCLCB = oDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim();
                            }
                            else
                            {
                                sCLCB = oDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim();
                            }
                        }
                    }
                    else
                        sCLCB = "";
                }
                else if (OpenDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("3"))
                {
                    // For TJYS "3", sCLCB is computed as JJ of this row minus BJ of the first
                    // statistics row plus JJ of that statistics row. Tax-inclusive (HS) or WS
                    // columns are used according to bHSBZ.
                    string sJGBIDS = OpenDS.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim();//取统计方案中的价格表
                    double dCPHSBJ = 0;
                    double dCPHSJJ = 0;
                    double dFPHSBJ = 0;
                    double dFPHSJJ = 0;
                    double dldCPHSBJ = 0;
                    double dldCPHSJJ = 0;
                    double dldCPWSBJ = 0;
                    double dldCPWSJJ = 0;
                    // Holds this row's four values, using the M columns under the same unit rule
                    // as above. Only the JJ value of the matching tax kind enters the formula.
                    if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(sJLDW.ToUpper()))
                    {
                        dldCPHSBJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJM"].ToString().Trim());//取物料中的记录
                        dldCPHSJJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim());
                        dldCPWSBJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJM"].ToString().Trim());
                        dldCPWSJJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim());
                    }
                    else
                    {
                        dldCPHSBJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJ"].ToString().Trim());//取物料中的记录
                        dldCPHSJJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim());
                        dldCPWSBJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJ"].ToString().Trim());
                        dldCPWSJJ = CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim());
                    }
                    double dSYHSJG = 0;
                    // The formula is computed only when SYXH is 0. Otherwise dSYHSJG stays 0 and
                    // sCLCB becomes "0".
                    if (CMISproConvert.StrToFloat(OpenDS.Tables[0].Rows[0]["XLXSJGBMX_SYXH"].ToString().Trim()) == 0)
                    {
                        oSQL.Clear();
                        oSQL.Add("select XLXSJGBMX_JGBID,XLXSJGBMX_HSJJ,XLXSJGBMX_WSJJ,XLXSJGBMX_HSBJ,XLXSJGBMX_WSBJ,XLXSJGBMX_HSBJM,XLXSJGBMX_HSJJM,XLXSJGBMX_WSBJM,XLXSJGBMX_WSJJM,XLXSJGBMX_JLDW ");
                        oSQL.Add("from XLXSJGBMX ");
                        oSQL.Add("where " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBIDS));
                        oSQL.Add(" and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pXLBZID and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJID");
                        oSQL.Add(" order by XLXSJGBMX_JGBID");
                        oSQL.ParamByName("pXLXHID").Value = sXLXHID;
                        oSQL.ParamByName("pXLGGID").Value = sXLGGID;
                        oSQL.ParamByName("pXLBZID").Value = sST;
                        oSQL.ParamByName("pDYDJID").Value = sDYDJ.Trim().Equals("") ? " " : sDYDJ.Trim();
                        DataSet oDS = oDatabase.OpenDataSet(oSQL);
                        // If no statistics row matches, the dCP and dFP values stay 0. The result
                        // is then just this row's JJ value.
                        if (oDS.Tables[0].Rows.Count > 0)
                        {
                            string sStatJLDW = oDS.Tables[0].Rows[0]["XLXSJGBMX_JLDW"].ToString().Trim();
                            if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(sStatJLDW.ToUpper()))
                            {
                                // The dCP pair is filled only for bHSBZ and the dFP pair only
                                // otherwise, matching the branch that reads them at the formula.
                                if (bHSBZ)
                                {
                                    dCPHSBJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJM"].ToString().Trim());
                                    dCPHSJJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim());
                                }
                                else
                                {
                                    dFPHSBJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJM"].ToString().Trim());
                                    dFPHSJJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim());
                                }
                            }
                            else
                            {
                                if (bHSBZ)
                                {
                                    dCPHSBJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJ"].ToString().Trim());
                                    dCPHSJJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim());
                                }
                                else
                                {
                                    dFPHSBJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJ"].ToString().Trim());
                                    dFPHSJJ = CMISproConvert.StrToFloat(oDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim());
                                }
                            }
                        }
                        // Worked example with bHSBZ true: this row's HSJJ is 100, and the
                        // statistics row has HSBJ 80 and HSJJ 70. The result is 100 - 80 + 70 =
                        // 90, so sCLCB is "90".
                        if (bHSBZ)
                            dSYHSJG = dldCPHSJJ - dCPHSBJ + dCPHSJJ;
                        else
                            dSYHSJG = dldCPWSJJ - dFPHSBJ + dFPHSJJ;
                    }
                    // The double is turned back into a string with the default ToString format,
                    // for example 90.5 gives "90.5".
                    sCLCB = dSYHSJG.ToString().Trim();
                }
            }
            else
            {
                // If no price row matches the keys, all three outputs are cleared.
                sCPJJ = "";
                sJJ = "";
                sCLCB = "";

            }
        }

        /// <summary>
        /// 获取预留价格表价格
        /// </summary>
        /// <param name="sJGBXH"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sJGCIDS"></param>
        /// <param name="bHSBZ"></param>
        /// <param name="sBJU018"></param>
        /// <param name="sCLCB"></param>
        public static void GetSYJGBCLCB(string sJGBXH, string sJGBID, string sJGCIDS, bool bHSBZ, string sBJU018, ref string sCLCB)
        {
            // Finds the price row whose XLXSJGBMX_XH equals sJGBXH, read as a number, within the
            // sJGBID table or the JGCIDS set. It writes its JJ value to sCLCB using the same unit
            // and HS/WS rules as GetFromJGB.
            TDatabase oDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDatabase);
            oSQL.Add(" select XLXSJGBMX_HSJJ,XLXSJGBMX_WSJJ,XLXSJGBMX_HSJJM,XLXSJGBMX_WSJJM,XLXSJGBMX_JLDW,XLXSJGB_TJYS,XLXSJGB_JGBIDS ");
            oSQL.Add(" from XLXSJGBMX ");
            // The join on 'JGC' or 'JGB' follows the same rule as in GetFromJGB, so the header's
            // TJYS is read from the matching header kind.
            if (!sJGCIDS.Trim().Equals(""))
                oSQL.Add(" left join XLXSJGB on XLXSJGB_MXBH='JGC' and XLXSJGB_JGBID=XLXSJGBMX_JGBID");
            else
            {
                oSQL.Add(" left join XLXSJGB on XLXSJGB_MXBH='JGB' and XLXSJGB_JGBID=XLXSJGBMX_JGBID");
            }
            oSQL.Add(" where XLXSJGBMX_XH=:pJGBXH ");
            if (!sJGCIDS.Trim().Equals(""))
                oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS.Trim()));
            else
            {
                oSQL.Add("   and XLXSJGBMX_JGBID = :pJGBID ");
                oSQL.ParamByName("pJGBID").Value = sJGBID.Trim();
            }
            oSQL.Add(" order by XLXSJGBMX_JGBID,XLXSJGBMX_XH");
            // sJGBXH is converted with StrToFloat, so it is bound as a number rather than text.
            oSQL.ParamByName("pJGBXH").Value = CMISproConvert.StrToFloat(sJGBXH);
            DataSet OpenDS = oDatabase.OpenDataSet(oSQL);
            // With no row, or a TJYS other than "0" or "1", sCLCB is left unchanged, so the
            // caller's value remains.
            if (OpenDS.Tables[0].Rows.Count > 0)
            {
                if (OpenDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("0")
                    || OpenDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("1"))
                {
                    string sJLDW = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_JLDW"].ToString().Trim();
                    if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(sJLDW.ToUpper()))
                    {
                        if (bHSBZ)
                        {
                            sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim();
                        }
                        else
                        {
                            sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim();
                        }
                    }
                    else
                    {
                        if (bHSBZ)
                        {
                            sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim();
                        }
                        else
                        {
                            sCLCB = OpenDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim();
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// 验证价格表编码是否已存在，防止重复添加
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sST"></param>
        /// <param name="sDYDJ"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sJGCIDS"></param>
        /// <returns></returns>
        protected bool IsExist(string sXLXHID, string sXLGGID,
            string sST, string sDYDJ, string sJGBID, string sJGCIDS)
        {
            // Returns true when a row with the same keys exists. Any exception is shown to the
            // user with ShowMessage and treated as not existing, so the method returns false.
            TDatabase oDatabase = TContextDatabases.GetDatabase("DBERP");
            try
            {
                SqlBuilder oSQL = new SqlBuilder(oDatabase);
                // For price tables that XLBJDUtils.IsJGEJGB accepts, the check is made on XLXSCLQD
                // rows with WPID 'ZZZZ' instead of the price detail table. This branch compares
                // DYDJID directly, without the isnull mapping.
                if (XLBJDUtils.IsJGEJGB(sJGBID))
                {
                    oSQL.Add("select 1 from XLXSCLQD where XLXSCLQD_XLXHID=:pTZ and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pBZ and XLXSCLQD_DYDJID=:pDYDJ and XLXSCLQD_WPID='ZZZZ'");
                    oSQL.ParamByName("pTZ").Value = sXLXHID;
                    oSQL.ParamByName("pXLGGID").Value = sXLGGID;
                    oSQL.ParamByName("pBZ").Value = sST;
                    oSQL.ParamByName("pDYDJ").Value = sDYDJ;
                    DataSet oDS = oDatabase.OpenDataSet(oSQL);
                    if (oDS.Tables[0].Rows.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                // Otherwise the same key match as GetFromJGB is used. The caller should pass " "
                // for an empty DYDJ so that rows with a null DYDJID are found.
                oSQL.Add(" select 1 from XLXSJGBMX where XLXSJGBMX_XLXHID=:pTZ and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pBZ and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJ ");
                if (!sJGCIDS.Trim().Equals(""))
                    oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS.Trim()));
                else
                {
                    oSQL.Add("                                        and XLXSJGBMX_JGBID = :pJGBID ");
                    oSQL.ParamByName("pJGBID").Value = sJGBID;
                }
                oSQL.ParamByName("pTZ").Value = sXLXHID;
                oSQL.ParamByName("pXLGGID").Value = sXLGGID;
                oSQL.ParamByName("pBZ").Value = sST;
                oSQL.ParamByName("pDYDJ").Value = sDYDJ;
                DataSet OpenDS = oDatabase.OpenDataSet(oSQL);
                if (OpenDS.Tables[0].Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                ShowMessage(e.Message);
                return false;
            }

        }
        #region 工具栏
        /// <summary>
        /// 材料预览制定（下拉按钮初始化）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCLCYZD_DropDown(object sender, System.EventArgs e)
        {

            // Nodes are rebuilt on each drop-down, so the node indexes used below are always 0 for
            // XDBJCP and 1 for YLZDMXTZ.
            this.btnCLCYZD.Nodes.Clear();
            this.btnCLCYZD.Nodes.Add(new gtTreeNode("XDBJCP", "修订报价产品"));
            //工作流当前步骤只有“制定专员”能起动
            TDatabase oDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDatabase);

            oSQL.Clear();
            // Reads the reservation rows for the current bill. Without an ORDER BY, only the first
            // row the database returns decides the node states below.
            oSQL.Add(" select XLXSBJYLZD_SQDH,XLXSBJYLZD_WPID,XLXSBJYLZD_WFID from XLXSBJYLZD where XLXSBJYLZD_BJDID=:pBJDID ");
            oSQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
            DataSet OpenDS = oDatabase.OpenDataSet(oSQL);

            if (OpenDS.Tables[0].Rows.Count > 0)
            {
                // XDBJCP is enabled when the first row's workflow step id is "0060", or when its
                // WPID is "ZZZZ".
                string FWFBZSWID = BraraRia.N_WORKFLOW.TWorkflow.Utils.WFGetBZSWID(OpenDS.Tables[0].Rows[0]["XLXSBJYLZD_WFID"].ToString().Trim(), OpenDS.Tables[0].Rows[0]["XLXSBJYLZD_WPID"].ToString().Trim());
                if (FWFBZSWID.Equals("0060") || OpenDS.Tables[0].Rows[0]["XLXSBJYLZD_WPID"].ToString().Trim().Equals("ZZZZ"))
                {
                    this.btnCLCYZD.Nodes[0].Enabled = true;
                }
                else
                {
                    this.btnCLCYZD.Nodes[0].Enabled = false;
                }

                // The YLZDMXTZ node is added only if reservation rows exist and module 100860064's
                // ReserveAutoDetailAdjust is "Y". It is enabled only when the step id is "0010".
                if (XLBJDUtils.GetQuoteConfigByMdId(100860064).ReserveAutoDetailAdjust == "Y")
                {
                    this.btnCLCYZD.Nodes.Add(new gtTreeNode("YLZDMXTZ", "用量制定申请明细调整"));
                    this.btnCLCYZD.Nodes[1].Enabled = false;
                    if (FWFBZSWID.Equals("0010")) this.btnCLCYZD.Nodes[1].Enabled = true;
                }
            }
            else
            {
                this.btnCLCYZD.Nodes[0].Enabled = false;

            }

            //用量制定申请分配方式为“允许制定专员拆分框架用量申请”时，屏蔽【材料预算制定】按钮
            string sXLXSBJ_CLYLZJFS = string.Empty;
            // A MaterialCostCalcMethod of "4" for module 100860014 disables XDBJCP, overriding the
            // workflow result above. An empty method is treated as "" and changes nothing.
            QuoteSettings oBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860014);
            if (!String.IsNullOrEmpty(oBJPZXX.MaterialCostCalcMethod)) sXLXSBJ_CLYLZJFS = oBJPZXX.MaterialCostCalcMethod;
            if (sXLXSBJ_CLYLZJFS.Equals("4"))
                this.btnCLCYZD.Nodes[0].Enabled = false;

            //菜单重绘
            MenuAreaUpdate();
        }
        protected void btnCLCYZD_MenuItemClick(object sender, string value)
        {
            // XDBJCP revises the quote products through UpdateBJCPByCLCYZD. YLZDMXTZ opens the
            // adjustment page under module 102579007 and refreshes through btnRefresh1. Other
            // values are ignored.
            switch (value)
            {
                case "XDBJCP":
                    UpdateBJCPByCLCYZD(txtBJDID.Text.Trim());
                    break;
                case "YLZDMXTZ":
                    OpenModuleDialogPageRefresh(102579007, "../Components/N_XLBJCL/CLYLZDSQTZOper.aspx", btnRefresh1.ClientID, new string[] { "BJDID=" + txtBJDID.Text.Trim() });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 拆分用量制定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnYLZDFP_DropDown(object sender, System.EventArgs e)
        {

            this.btnYLZDFP.Nodes.Clear();
            this.btnYLZDFP.Nodes.Add(new gtTreeNode("XDBJCP", "修订报价产品"));

            //循环本报价单下的产品的,每个产品都需要是预算组织内工作流当前步骤只有“制定专员”能起动,且必须所有产品均如此
            Boolean bPZBZ = true;//批准标志
            TDatabase oDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDatabase);

            oSQL.Clear();
            oSQL.Add(" select XLXSBJYLZD_SQDH,XLXSBJYLZD_WPID,XLXSBJYLZD_WFID from XLXSBJYLZD where XLXSBJYLZD_BJDID=:pBJDID ");
            oSQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
            DataSet OpenDS = oDatabase.OpenDataSet(oSQL);
            if (OpenDS.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in OpenDS.Tables[0].Rows)
                {
                    string FWFBZSWID = BraraRia.N_WORKFLOW.TWorkflow.Utils.WFGetBZSWID(dr["XLXSBJYLZD_WFID"].ToString().Trim(), dr["XLXSBJYLZD_WPID"].ToString().Trim());
                    if (!FWFBZSWID.Equals("0060") && !dr["XLXSBJYLZD_WPID"].ToString().Trim().Equals("ZZZZ")) bPZBZ = false;
                }
            }
            else
            {
                // With no reservation rows the node is disabled.
                bPZBZ = false;
            }
            this.btnYLZDFP.Nodes[0].Enabled = bPZBZ;

            //用量制定申请分配方式为“允许制定专员拆分框架用量申请”时，屏蔽【部件用量分配】按钮
            string sXLXSBJ_CLYLZJFS = string.Empty;
            QuoteSettings oBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860014);
            if (!String.IsNullOrEmpty(oBJPZXX.MaterialCostCalcMethod)) sXLXSBJ_CLYLZJFS = oBJPZXX.MaterialCostCalcMethod;
            // The same MaterialCostCalcMethod "4" rule as in btnCLCYZD_DropDown overrides the
            // workflow result.
            if (sXLXSBJ_CLYLZJFS.Equals("4"))
                this.btnYLZDFP.Nodes[0].Enabled = false;

            //菜单重绘
            MenuAreaUpdate();
        }

        protected void btnYLZDFP_MenuItemClick(object sender, string value)
        {
            switch (value)
            {
                // Only XDBJCP is handled. It runs the same product revision as the CLCYZD menu.
                case "XDBJCP":
                    UpdateBJCPByCLCYZD(txtBJDID.Text.Trim());
                    break;
                default:
                    break;
            }
        }

        protected void btnCLCYZD_Click(object sender, System.EventArgs e)
        {
            //检查是否存在用量制定申请，如果不存在，就直接打开指定页面
            TDatabase oDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDatabase);

            oSQL.Clear();
            // If a reservation request exists for the bill, its first row's SQDH, WFID and WFINST
            // open the info page in browse mode. Otherwise the create page opens with the bill id.
            oSQL.Add(" select XLXSBJYLZD_SQDH,XLXSBJYLZD_WFID,XLXSBJYLZD_WFINST from XLXSBJYLZD where XLXSBJYLZD_BJDID=:pBJDID ");
            oSQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
            DataSet OpenDS = oDatabase.OpenDataSet(oSQL);

            if (OpenDS.Tables[0].Rows.Count > 0)
            {
                TPageParams pageParams = new TPageParams();
                pageParams.CallAction = TPageCallAction.browse;
                pageParams.UrlPath = "../Components/N_XLBJCL/CLYLZDSQInfo.aspx";
                pageParams.AddString("XLXSBJYLZD_SQDH", OpenDS.Tables[0].Rows[0]["XLXSBJYLZD_SQDH"].ToString().Trim());
                pageParams.AddString("WFID", OpenDS.Tables[0].Rows[0]["XLXSBJYLZD_WFID"].ToString().Trim());
                pageParams.AddString("WFINST", OpenDS.Tables[0].Rows[0]["XLXSBJYLZD_WFINST"].ToString().Trim());
                // Both branches use module 102579007 and btnRefresh1, so the page can refresh in
                // the same way whichever page was shown.
                OpenModuleDialog(102579007, pageParams, btnRefresh1.ClientID);
            }
            else
            {
                OpenModuleDialogPageRefresh(102579007, "../Components/N_XLBJCL/CLYLZDSQOper.aspx", btnRefresh1.ClientID, new string[] { "BJDID=" + txtBJDID.Text.Trim() });
            }
        }

        protected void btnYLZDFP_Click(object sender, System.EventArgs e)
        {
            // Opens the allocation list for the current bill under module 102579014, refreshing
            // through btnRefresh1.
            OpenModuleDialogPageRefresh(102579014, "../Components/N_XLBJCL/CLYLZDPFList.aspx", btnRefresh1.ClientID, new string[] { "BJDID=" + txtBJDID.Text.Trim() });
        }

        #endregion

    }
}
