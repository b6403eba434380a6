/*
 * Re-applies the spec IDs from the revised rows linked to one quote onto that quote's detail lines
 * in XLXSBJDMX, then re-prices those lines, all inside one database transaction.
 * UpdateBJCPByCLCYZD first asks the user to confirm, and it adds a warning when ExitsCZBPS finds
 * XLJGCZBML rows in state 'I'. It loads the revised rows once into a DataSet and walks that same
 * row set in several numbered passes: spec copy, per-line amount recalculation, monthly total
 * rows, cost rows, detail refresh, and a quantity check. Any exception in any pass rolls back all
 * of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.FileUtils;
using Newtonsoft.Json.Linq;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPROAS.AS_BPM;
using BraraRia.N_PUBLIC;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 销售报价单(生产环节维护方案价或按方案维护总价)
    /// </summary>
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// (保存系列需求明细中变更的产品名称后)将依“材料用量制定申请”修订后的产品更新对应的明细产品，并重新报价
        /// </summary>
        /// <param name="sBJDID"></param>
        private void UpdateBJCPByCLCYZD(string sBJDID)
        {
            // Stays empty unless ExitsCZBPS reports pending rows; either way it is spliced into
            // the middle of the confirmation text.
            string sPromptMsg = "";
            if(ExitsCZBPS())
                sPromptMsg = "【存在修订后产品正在派生用量中】";

            Confirm.Register("IsQD", "将依“材料用量制定申请”修订后的产品更新对应的明细产品" + sPromptMsg + "，并重新报价，是否继续？");
            Confirm.ShowBtnText = BraraRia.N_MODEL.Page.TConfirm.cBtnText.YesNo;
            // Works as a two-call handshake. On the first call no answer is stored, so the
            // question is registered and the method returns. A later call reads "Y" or "N" from
            // the same "IsQD" key.
            if (Confirm.GetValue("IsQD").Trim().Equals(""))
            {
                // Returning here means nothing is read or written until the user has answered.
                Confirm.Ask("IsQD");
                return;
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
            {
                // A "N" answer clears the stored answer so the next call asks again, and exits
                // without touching the database.
                Confirm.Clear();
                return;
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
            {
                // After "Y" the stored answer is cleared so a later call will ask again. Any
                // answer other than "", "N" or "Y" also falls through to the update below.
                Confirm.Clear();
            }

            // Set to "1" through "7" before each pass and prefixed to the error text in the catch
            // block, so a failure report shows which pass threw.
            string sStep = "0";  //用于定位程序处理到哪儿了,以便报错时精确定位
            string sXJFJXX = "";  //报价单序号串，以逗号分隔
            string sBJDXH = "";  //报价单序号
            string sXLXHID = ""; //系列型号id
            string sXLGGID = ""; //系列规格id
            string sXLBZID = ""; //系列材料id
            string sDYDJID = ""; //电压等级id
            string sYSID = "";   //颜色id
            string sDZSC = ""; //底座伸出
            string sXDXLBZID = "";  //线定行材料标准id
            // This single database object runs every statement here and is handed to each helper
            // that takes a database argument.
            BraraRia.N_MISPRO.Data.TDatabase db = BraraRia.N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            // One builder is reused for every statement, so each new statement begins with Clear,
            // which drops the previous SQL text.
            BraraRia.N_MISPRO.Data.SqlBuilder gtSql = new BraraRia.N_MISPRO.Data.SqlBuilder(db);
            gtSql.Clear();
            // Reads one row per revised line. It carries the new spec IDs, the quote line number,
            // the current line's lock flag, unit, quantity and colour, and catalog names resolved
            // through XLXSBJXHML.
            gtSql.Add(" SELECT XLXSBJYLZDMX_SQDH,XLXSBJYLZDMX_XH,isnull(CPMLMC,' ') as XLXSCPML_CPMLMC ,XLXSBJDMX_BJCPSD,isnull(ZHCPMLMC,' ') as ZHCPMLMC,  ");
            gtSql.Add("       XLXSBJYLZD_BJDID,XLXSBJYLZDMX_BJDXH, ");
            gtSql.Add("       XLXSBJYLZDMX_BJDXLXHID,XLXSBJYLZDMX_BJDXLGGID,XLXSBJYLZDMX_BJDXLBZID, XLXSBJYLZDMX_BJDDYDJID, ");
            gtSql.Add("       XLXSBJYLZDMX_XLXHID,XLXSBJYLZDMX_XLGGID,XLXSBJYLZDMX_XLBZID,XLXSBJYLZDMX_XDXLBZID, XLXSBJYLZDMX_DYDJID, ");
            gtSql.Add("       XLXSBJYLZDMX_DZSC, ");
            gtSql.Add("       XLXSBJDMX_BZ,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_XLYSID  ");
            gtSql.Add("  from  XLXSBJYLZDMX ");
            gtSql.Add(" left join XLXSBJYLZD ON XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH  ");
            gtSql.Add(" left join XLXSBJDMX ON XLXSBJDMX_BJDID =  XLXSBJYLZD_BJDID and XLXSBJDMX_XH = XLXSBJYLZDMX_BJDXH ");
            // Catalog lookup with fallback: join A matches the model on its own voltage ID, with
            // null treated as ' '. Join B matches the model's entry whose voltage is ' '. The CASE
            // below uses A's catalog ID unless it is blank, then B's.
            gtSql.Add(" left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID = XLXSBJYLZDMX_XLXHID and A.XLXSBJXHML_DYDJID = isnull(XLXSBJYLZDMX_DYDJID, ' ')  ");
            gtSql.Add(" left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID = XLXSBJYLZDMX_XLXHID and B.XLXSBJXHML_DYDJID = ' '   ");
            // For each catalog, ZHCPMLMC is the smallest name among catalogs whose comma-separated
            // XLXSCPML_CPMLIDS list contains this catalog's ID. Both sides are wrapped in commas
            // so IDs match only whole. For example, ",5,12," is like "%,12,%" and matches, but it
            // does not match "%,1,%".
            gtSql.Add(@" left join 
                        (select DY.XLXSCPML_CPMLID as CPMLID ,DY.XLXSCPML_CPMLMC as CPMLMC ,min(ZH.XLXSCPML_CPMLMC) as ZHCPMLMC
	                        from XLXSCPML DY 
	                        left join  XLXSCPML ZH  on   ','||rtrim(ZH.XLXSCPML_CPMLIDS)||',' like '%,'||rtrim(DY.XLXSCPML_CPMLID)||',%' 
	                        group by DY.XLXSCPML_CPMLID,DY.XLXSCPML_CPMLMC
                        ) CPML on CPML.CPMLID = case when ISNULL(A.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(B.XLXSBJXHML_CPMLID,' ') else ISNULL(A.XLXSBJXHML_CPMLID,' ') end ");
            gtSql.Add(" where 1=1 ");
            // Skips revised rows whose XLXSBJYLZDMX_BZDBZ is set and lines whose XLXSBJDMX_WGCPBZ
            // is set, with null counted as 'N' in both.
            gtSql.Add(" and isnull(XLXSBJYLZDMX_BZDBZ,'N') ='N'   ");
            gtSql.Add(" and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N' ");
            // This filters on a column of the left-joined header table, so revised rows with no
            // matching header row are excluded as well.
            gtSql.Add(" and XLXSBJYLZD_BJDID=:pBJDID ");
            gtSql.ParamByName("pBJDID").Value = sBJDID;
            DataSet ds = db.OpenDataSet(gtSql);
            // With no qualifying rows the method ends silently: no transaction, no message and no
            // refresh.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Category settings for the selected quote category. They supply the acquire
                // source, material types, substitute and linked material IDs, and decimals that
                // the later passes use.
                PricingCategoryInfo bjflxx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
                double dSl = 0;
                string sBJCPML = "";
                string sZHCPML = "";
                string sBJCPSD = "";

                try
                {
                    // Every write from here to CommitTrans is undone together if any pass throws.
                    db.BeginTrans();//打开事务
                    sStep = "1";
                    // Pass 1 copies each revised row's spec IDs, base extension and catalog names
                    // onto the matching quote line, found by quote ID and line number.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        sXLXHID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLXHID"].ToString().Trim();
                        sXLGGID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLGGID"].ToString().Trim();
                        sXLBZID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLBZID"].ToString().Trim();
                        sDYDJID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_DYDJID"].ToString().Trim();
                        sDZSC = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_DZSC"].ToString().Trim();

                        sBJDXH = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_BJDXH"].ToString().Trim();
                        sXDXLBZID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XDXLBZID"].ToString().Trim();
                        // The query returns ' ' for a missing catalog name, and Trim turns it into
                        // an empty string before it is stored.
                        sBJCPML = ds.Tables[0].Rows[i]["XLXSCPML_CPMLMC"].ToString().Trim();
                        sZHCPML = ds.Tables[0].Rows[i]["ZHCPMLMC"].ToString().Trim();
                        sBJCPSD = ds.Tables[0].Rows[i]["XLXSBJDMX_BJCPSD"].ToString().Trim();
                        gtSql.Clear();
                        // XLXSBJDMX_XDXLXHID is bound to the same parameter as XLXSBJDMX_XLXHID,
                        // so both columns get the revised model ID.
                        gtSql.Add("update XLXSBJDMX set XLXSBJDMX_XLXHID = :pXLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID=:pXLXSBJDMX_XLGGID,XLXSBJDMX_XDXLXHID = :pXLXSBJDMX_XLXHID, ");
                        gtSql.Add("   XLXSBJDMX_XLBZID= :pXLXSBJDMX_XLBZID, XLXSBJDMX_XDXLBZID= :pXLXSBJDMX_XDXLBZID,XLXSBJDMX_DYDJID=:pXLXSBJDMX_DYDJID,");
                        gtSql.Add("   XLXSBJDMX_DZSC= :pXLXSBJDMX_DZSC,XLXSBJDMX_CPMLMC=:pCPMLMC,XLXSBJDMX_ZHCPMLMC=:pZHCPMLMC,XLXSBJDMX_GYKH=:pGYKH,");
                        gtSql.Add("   XLXSBJDMX_WHR= :pWHR, XLXSBJDMX_WHRID=:pWHRID,XLXSBJDMX_WHSJ = :pWHSJ ");
                        //报价产品未锁定且启用BJU011时，依新的规格组成更新报价产品名称
                        if (!sBJCPSD.Equals("Y") && base.GetOption(100860000, "BJU011").Trim() == "Y")
                        {
                            // The SET clause and its parameter are appended only in this branch.
                            // The product name is rebuilt from model, spec and voltage only when
                            // the line's lock flag is not "Y" and option BJU011 is "Y".
                            gtSql.Add(",XLXSBJDMX_BJCP=:pBJCP ");
                            gtSql.ParamByName("pBJCP").Value = XLBJDUtils.GroupBJCPXX(sXLXHID, sXLGGID, sDYDJID);
                        }

                        gtSql.Add("   where 1 = 1 and XLXSBJDMX_BJDID=:pXLXSBJDMX_BJDID and XLXSBJDMX_XH=:pXLXSBJDMX_XH  ");
                        gtSql.ParamByName("pXLXSBJDMX_BJDID").Value = sBJDID;
                        gtSql.ParamByName("pXLXSBJDMX_XH").Value = sBJDXH;
                        gtSql.ParamByName("pXLXSBJDMX_XLXHID").Value = sXLXHID;
                        gtSql.ParamByName("pXLXSBJDMX_XLGGID").Value = sXLGGID;
                        gtSql.ParamByName("pXLXSBJDMX_XLBZID").Value = sXLBZID;
                        gtSql.ParamByName("pXLXSBJDMX_XDXLBZID").Value = sXDXLBZID;
                        gtSql.ParamByName("pXLXSBJDMX_DYDJID").Value = sDYDJID;
                        gtSql.ParamByName("pXLXSBJDMX_DZSC").Value = sDZSC;
                        gtSql.ParamByName("pCPMLMC").Value = sBJCPML;
                        gtSql.ParamByName("pZHCPMLMC").Value = sZHCPML;
                        // XLXSBJDMX_GYKH is derived from the material standard ID only when
                        // ExistSupplyCustomer is true; otherwise it is written as an empty string.
                        if (XLBJDUtils.ExistSupplyCustomer())
                        {
                            gtSql.ParamByName("pGYKH").Value = XLBJDUtils.GetGYKH(sXLBZID);
                        }
                        else
                        {
                            gtSql.ParamByName("pGYKH").Value = "";
                        }

                        gtSql.ParamByName("pWHR").Value = CurSession.UserName;
                        gtSql.ParamByName("pWHRID").Value = CurSession.UserId;
                        // The maintenance time is the web server's local clock, while pass 2
                        // stamps XLXSBJDMX_JGBBJGXSJ with MISproUtils.GetServerTime.
                        gtSql.ParamByName("pWHSJ").Value = System.DateTime.Now;
                        db.ExecSQL(gtSql);
                    }
                    // Runs once after all lines carry their new specs, so the spec groups are
                    // built from the updated details.
                    XLBJDUtils.SyncSpecGroupsFromQuoteDetails(db, CurSession, sBJDID);

                    // Inserts the material acquisition rows for the whole quote. It passes the
                    // page's quote date, base-quote checkbox, copper and aluminium prices, and the
                    // category's substitute and linked material IDs.
                    XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ(db, gtSql, bjflxx.QuoteAcquireSource,
                     sBJDID, QuoteDate.Text.Trim(),
                     BaseQuoteCheck.Checked,
                     bjflxx.SubstituteMaterialId,
                     bjflxx.LinkedMaterialId,
                     CopperPrice.Value,
                     AluminumPrice.Value,
                     CurSession.UserName,
                     CurSession.UserId);


                    // Pass 2 recalculates prices per line through UpdateQuoteDetailAmounts and
                    // writes the results back.
                    sStep = "2";
                    Dictionary<string, string> pJSBJD001 = new Dictionary<string, string>();
                    // These are declared once and passed by ref. Each row writes whatever values
                    // the helper leaves in them after its call.
                    double dCLZL = 0;
                    double dJGBZJ = 0;
                    double dJGBJJ = 0;
                    double dCLCB = 0;
                    double dBJDHQCLCB = 0;

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        sBJDXH = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_BJDXH"].ToString().Trim();
                        sXLXHID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLXHID"].ToString().Trim();
                        sXLGGID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLGGID"].ToString().Trim();
                        sXLBZID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLBZID"].ToString().Trim();
                        sDYDJID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_DYDJID"].ToString().Trim();

                        // The dictionary is reused across rows, so it is cleared first. Without
                        // the Clear, the second row's Add calls would throw on duplicate keys and
                        // roll everything back.
                        pJSBJD001.Clear();
                        pJSBJD001.Add("sXH", sBJDXH);
                        // Every input is passed as trimmed text, including quantity, decimals, and
                        // the checkbox as "Y"/"N". The helper receives page state as well as row
                        // data.
                        pJSBJD001.Add("fBJSL", ds.Tables[0].Rows[i]["XLXSBJDMX_BJSL"].ToString().Trim());
                        pJSBJD001.Add("sJLDW", ds.Tables[0].Rows[i]["XLXSBJDMX_JLDW"].ToString().Trim());
                        pJSBJD001.Add("iXSWS", SalesDecimalPlaces.ToString().Trim());
                        pJSBJD001.Add("sXSQYID", SalesAreaCombo.SelectedValue.Trim());
                        pJSBJD001.Add("sBJFLID", CategoryCombo.SelectedValue.Trim());
                        pJSBJD001.Add("sJGBID", InstitutionCombo.SelectedValue.Trim());
                        pJSBJD001.Add("sBJDHQLY", bjflxx.QuoteAcquireSource);
                        pJSBJD001.Add("sBJRQ", QuoteDate.Text.Trim());
                        pJSBJD001.Add("sJGBIDS", txtJGBIDS.Text.Trim());
                        pJSBJD001.Add("fJZBJHS", BaseQuoteCheck.Checked ? "Y" : "N");
                        pJSBJD001.Add("sLJJCLLX", bjflxx.AccessoryMaterialType);
                        pJSBJD001.Add("sJCLLX", bjflxx.QuoteBaseMaterialType);
                        pJSBJD001.Add("sBJLY", txtBJLY.Text.Trim());
                        pJSBJD001.Add("sJSBLFS", SettlementMethod.Text.Trim());
                        pJSBJD001.Add("sTZCLHQ", bjflxx.InvestMaterialFetch);
                        pJSBJD001.Add("sJGCIDS", ClassIdList.Text.Trim());
                        pJSBJD001.Add("sJGBTJYS", PriceRuleText.Text.Trim());
                        pJSBJD001.Add("sTBJCLID", bjflxx.SubstituteMaterialId);
                        pJSBJD001.Add("sLBJCLID", bjflxx.LinkedMaterialId);
                        pJSBJD001.Add("sTJ", CopperPrice.Value.ToString());
                        pJSBJD001.Add("sLJ", AluminumPrice.Value.ToString());
                        pJSBJD001.Add("sBJU003", base.GetOption(100860000, "BJU003"));
                        pJSBJD001.Add("sBJU018", base.GetOption(100860000, "BJU018"));
                        string sWGCPBZ = "N";
                        string sJGBZ = "N";
                        // A fresh dictionary per row, so a row whose helper call fills nothing
                        // skips the XLXSBJDJJYZ update instead of reusing the previous row's
                        // values.
                        Dictionary<string, double> pJZB001 = new Dictionary<string, double>();  //计算报价的金额扎帐结果存储字典

                        XLBJDUtils.UpdateQuoteDetailAmounts(db, gtSql, sBJDID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, pJSBJD001,
                                               ref dJGBZJ, ref dJGBJJ, ref dCLCB, ref dBJDHQCLCB, ref dCLZL, ref pJZB001, ref sWGCPBZ, ref sJGBZ);

                        // When the helper fills any entry, all keys JZ01 to JZ20 must be present.
                        // A missing key throws and rolls back the whole revision.
                        if (pJZB001.Count > 0)
                        {
                            gtSql.Clear();
                            gtSql.Add("update XLXSBJDJJYZ set XLXSBJDJJYZ_YZZ01=:pYZZ01,XLXSBJDJJYZ_YZZ02=:pYZZ02,XLXSBJDJJYZ_YZZ03=:pYZZ03,XLXSBJDJJYZ_YZZ04=:pYZZ04,XLXSBJDJJYZ_YZZ05=:pYZZ05,");
                            gtSql.Add("                       XLXSBJDJJYZ_YZZ06=:pYZZ06,XLXSBJDJJYZ_YZZ07=:pYZZ07,XLXSBJDJJYZ_YZZ08=:pYZZ08,XLXSBJDJJYZ_YZZ09=:pYZZ09,XLXSBJDJJYZ_YZZ10=:pYZZ10,XLXSBJDJJYZ_YZZ11=:pYZZ11,XLXSBJDJJYZ_YZZ12=:pYZZ12,XLXSBJDJJYZ_YZZ13=:pYZZ13,XLXSBJDJJYZ_YZZ14=:pYZZ14,XLXSBJDJJYZ_YZZ15=:pYZZ15,XLXSBJDJJYZ_YZZ16=:pYZZ16,XLXSBJDJJYZ_YZZ17=:pYZZ17,XLXSBJDJJYZ_YZZ18=:pYZZ18,XLXSBJDJJYZ_YZZ19=:pYZZ19,XLXSBJDJJYZ_YZZ20=:pYZZ20 ");
                            gtSql.Add(" where XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=:pBJDXH");
                            gtSql.ParamByName("pBJDID").Value = sBJDID;
                            gtSql.ParamByName("pBJDXH").Value = sBJDXH;
                            gtSql.ParamByName("pYZZ01").Value = pJZB001["JZ01"];
                            gtSql.ParamByName("pYZZ02").Value = pJZB001["JZ02"];
                            gtSql.ParamByName("pYZZ03").Value = pJZB001["JZ03"];
                            gtSql.ParamByName("pYZZ04").Value = pJZB001["JZ04"];
                            gtSql.ParamByName("pYZZ05").Value = pJZB001["JZ05"];
                            gtSql.ParamByName("pYZZ06").Value = pJZB001["JZ06"];
                            gtSql.ParamByName("pYZZ07").Value = pJZB001["JZ07"];
                            gtSql.ParamByName("pYZZ08").Value = pJZB001["JZ08"];
                            gtSql.ParamByName("pYZZ09").Value = pJZB001["JZ09"];
                            gtSql.ParamByName("pYZZ10").Value = pJZB001["JZ10"];
                            gtSql.ParamByName("pYZZ11").Value = pJZB001["JZ11"];
                            gtSql.ParamByName("pYZZ12").Value = pJZB001["JZ12"];
                            gtSql.ParamByName("pYZZ13").Value = pJZB001["JZ13"];
                            gtSql.ParamByName("pYZZ14").Value = pJZB001["JZ14"];
                            gtSql.ParamByName("pYZZ15").Value = pJZB001["JZ15"];
                            gtSql.ParamByName("pYZZ16").Value = pJZB001["JZ16"];
                            gtSql.ParamByName("pYZZ17").Value = pJZB001["JZ17"];
                            gtSql.ParamByName("pYZZ18").Value = pJZB001["JZ18"];
                            gtSql.ParamByName("pYZZ19").Value = pJZB001["JZ19"];
                            gtSql.ParamByName("pYZZ20").Value = pJZB001["JZ20"];
                            db.ExecSQL(gtSql);
                        }
                        gtSql.Clear();
                        // Stores the recalculated prices and costs and the two flags returned by
                        // the helper. It also resets the JGBBJTZ and BJDHQCLCBTZ markers to 'N'
                        // for this line.
                        gtSql.Add("update XLXSBJDMX set ");
                        gtSql.Add("   XLXSBJDMX_JGBBJ = :pJGBBJ, ");
                        gtSql.Add("   XLXSBJDMX_JGBBJTZ = 'N', ");
                        gtSql.Add("   XLXSBJDMX_JGBBJGXSJ=:pJGBBJGXSJ,");
                        gtSql.Add("   XLXSBJDMX_JGBJJ = :pJGBJJ, ");
                        gtSql.Add("   XLXSBJDMX_CLCB = :pCLCB, ");
                        gtSql.Add("   XLXSBJDMX_BJDHQCLCB = :pBJDHQCLCB, ");
                        gtSql.Add("   XLXSBJDMX_BJDHQCLCBTZ = 'N', ");
                        gtSql.Add("   XLXSBJDMX_WGCPBZ = :pWGCPBZ, ");
                        gtSql.Add("   XLXSBJDMX_JGFBZ = :pJGBZ, ");
                        gtSql.Add("   XLXSBJDMX_CLZL = :pCLZL ");
                        gtSql.Add(" where 1=1 ");
                        gtSql.Add("   and XLXSBJDMX_BJDID = :pBJDID ");
                        gtSql.Add("   and XLXSBJDMX_XH = :pXH ");
                        gtSql.ParamByName("pJGBBJ").Value = dJGBZJ;
                        gtSql.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
                        gtSql.ParamByName("pJGBJJ").Value = dJGBJJ;
                        gtSql.ParamByName("pCLCB").Value = dCLCB;
                        gtSql.ParamByName("pBJDHQCLCB").Value = dBJDHQCLCB;
                        gtSql.ParamByName("pCLZL").Value = dCLZL;
                        gtSql.ParamByName("pWGCPBZ").Value = sWGCPBZ;
                        gtSql.ParamByName("pJGBZ").Value = sJGBZ;

                        gtSql.ParamByName("pBJDID").Value = sBJDID;
                        gtSql.ParamByName("pXH").Value = sBJDXH;
                        db.ExecSQL(gtSql);
                    }

                    // Pass 3 rebuilds the monthly total row for each line from its quantity, spec
                    // IDs, colour, unit, and the page's sales area, bill type, payment term and
                    // using unit.
                    sStep = "3";
                    //更新报价单月总量：营销区域、票据类型、付款期限、使用单位
                    string sBJFLID = CategoryCombo.SelectedValue.Trim();
                    string sXSQYID = SalesAreaCombo.SelectedValue.Trim();
                    string sPJLXID = BillTypeComboBox.SelectedValue.Trim();
                    string sFKQXNRID = PaymentTermCombo.SelectedValue.Trim();
                    string sSYDWID = SalesUnitComboBox.SelectedValue.Trim();
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        sBJDXH = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_BJDXH"].ToString().Trim();
                        sXLXHID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLXHID"].ToString().Trim();
                        sXLGGID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLGGID"].ToString().Trim();
                        sXLBZID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_XLBZID"].ToString().Trim();
                        sDYDJID = ds.Tables[0].Rows[i]["XLXSBJYLZDMX_DYDJID"].ToString().Trim();
                        sYSID = ds.Tables[0].Rows[i]["XLXSBJDMX_XLYSID"].ToString().Trim();
                        // Quantity text is converted with StrToFloat, and the line number with
                        // StrToInt in the call below.
                        dSl = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDMX_BJSL"].ToString().Trim());

                        XLBJDUtils.InsertXLXSBJDYZZ0(db, gtSql, sBJFLID, sBJDID, CMISproConvert.StrToInt(sBJDXH),
                                                     dSl,
                                                     sXLXHID,
                                                     sXLGGID,
                                                     sXLBZID,
                                                     sDYDJID,
                                                     sXSQYID,
                                                     sPJLXID,
                                                     sFKQXNRID,
                                                     sSYDWID,
                                                     ds.Tables[0].Rows[i]["XLXSBJDMX_JLDW"].ToString().Trim(),
                                                     base.GetOption(100860000, "BJU003"), "N", sYSID);
                    }

                    sStep = "4";
                    // The cost and price-element rows for the whole quote are inserted in modify
                    // mode.
                    TControlState iControlState = TControlState.scsModify;
                    InsertCLCBandJJYZ(iControlState,
                               sBJDID,
                               InstitutionCombo.SelectedValue.Trim(),
                               CurSession.UserId,
                               CurSession.UserName,
                               base.GetOption(100860000, "BJU003"),
                               BaseQuoteCheck.Checked);

                    //更新报价单明细表

                    sStep = "5";
                    // Pass 5 refreshes the detail lines, restricted to the line numbers touched by
                    // this revision.
                    string sLJJCLLX = bjflxx.AccessoryMaterialType;
                    string sBJJCLLX = bjflxx.QuoteBaseMaterialType;
                    string sBJCPMRXSWS = bjflxx.ProductQuoteDecimals;
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Builds a comma list of line numbers. Rows 3 and 5 give "3,5," and the
                        // trims below turn it into "3,5".
                        sXJFJXX = sXJFJXX + ds.Tables[0].Rows[i]["XLXSBJYLZDMX_BJDXH"].ToString().Trim() + ",";
                    }
                    sXJFJXX = sXJFJXX.TrimStart(',').TrimEnd(',');
                    XLBJDUtils.UpdateBJDMX(db, gtSql, sBJFLID, sBJDID, SalesDecimalPlaces, sBJJCLLX, sLJJCLLX, sBJCPMRXSWS, sXJFJXX, 0, false, false, false, "", DateTime.MinValue, true);

                    sStep = "6";
                    //验证需要维护报价数量的报价明细数量
                    XLBJDCalcUtils.Check_UpdBJSLYZZ(db, gtSql, sBJDID, sBJFLID, base.GetOption(100860000, "BJU002"),
                        base.GetOption(100860000, "BJU003"));

                    sStep = "7";
                    //刷新列表
                    btnRefreshDRBJDMX_Click(null, null);

                    // The success message is queued before CommitTrans. If the commit throws, the
                    // catch below also reports a failure.
                    ShowMessage("修订完成！");

                    db.CommitTrans(); //提交事务
                }
                catch (Exception ex)
                {
                    // Undoes every pass. The message then carries the sStep value and the full
                    // exception text.
                    db.RollbackTrans();//回滚事务
                    //失败

                    ShowMessage("修订报价产品出现异常，请联系系统管理员。详细信息：" + sStep + "|" + ex.ToString().Trim());
                    return;
                }
            }
        }

        /// <summary>
        /// 当前是否存在派送中的修订后产品
        /// </summary>
        /// <returns></returns>
        private bool ExitsCZBPS()
        {
            // Counts rows across the whole XLJGCZBML table, not just those for this quote. A null
            // XLJGCZBML_PSCLYLZT is read as 'R', so only rows explicitly in 'I' make the prompt
            // warn.
            return CMISproDataBase.ExistsRecord("DBERP",
                "select 1 from XLJGCZBML where isnull(XLJGCZBML_PSCLYLZT,'R') = 'I' ");
        }
    }
}
