/*
 * Batch-changes the standard on quote lines and reprices them, and handles clicks that open
 * related dialog pages for the quote. UpdateBJCPByXLBZID selects the eligible lines and records
 * their numbers in V_BJDXH under a new ID. Inside one transaction it then writes the standard from
 * txtPLSZBZID, recalculates each line's amounts and factor values, and rebuilds dependent data
 * through XLBJDUtils, XLBJDCalcUtils and InsertCLCBandJJYZ. It then refreshes the grid and
 * commits, and it deletes the V_BJDXH rows afterwards whether or not the commit happened. The
 * click handlers read the quote ID, category and selected grid rows from page controls and pass
 * them as parameters to dialog pages.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Collections.Generic;

using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Controls;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {

        #region 批量调整标准内部方法

        /// <summary>
        /// Sets the standard of lines of quote sBJDID to txtPLSZBZID and reprices them. A blank
        /// sBJDXHList means every line of the quote; otherwise GetWhereEqual turns it into a
        /// condition on XLXSBJDMX_XH. sDZSC is written unchanged to XLXSBJDMX_DZSC. Failures inside
        /// the transaction are shown to the user with ShowMessage and are not rethrown.
        /// </summary>
        private void UpdateBJCPByXLBZID(string sBJDID, string sBJDXHList, string sDZSC) //更新设备标准
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(db);

            // sAfterSQL is a progress marker that is moved forward before each stage and shown in
            // the error message. For example, a report starting with "4|" means the failure came
            // from InsertCLCBandJJYZ, because the marker becomes "5" right after it.
            string sAfterSQL = "0";
            // Per-line working values, overwritten for every row in both loops below.
            string sXH = "";
            string sXLXHID = "";
            string sXLGGID = "";
            string sXLBZID = "";
            string sDYDJID = "";
            string sXLYSID = "";
            string sXSQYID = "";
            string sBJFLID = "";
            string sBJDHQLY = "";
            sAfterSQL = "1";

            // The select runs before the standard update, which is done inside the transaction
            // below. The later steps price lines with the newly chosen standard.
            SQL.Clear();
            // BJSL and JLDW feed the pricing arguments of the first loop. WGCPBZ and XLYSID are
            // read only in the second loop, so that loop sees their values from before the update.
            SQL.Add(" SELECT XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLBZID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID,");
            SQL.Add("       XLXSBJDMX_BJSL,XLXSBJDMX_JLDW,XLXSBJDMX_XLYSID,XLXSBJDMX_BZ,XLXSBJDMX_WGCPBZ "); 
            SQL.Add("  from  XLXSBJDMX ");
            SQL.Add("   where 1 = 1 and XLXSBJDMX_BJDID=:pXLXSBJDMX_BJDID ");
            if (!sBJDXHList.Trim().Equals(""))
                SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            // Same requisition exclusion as in the update inside the transaction; see the note
            // there.
            SQL.Add(" and not exists (select 1 from XLXSBJYLZDMX " +
                        " left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH " +
                        " where XLXSBJYLZD_BJDID = :pXLXSBJDMX_BJDID and XLXSBJYLZDMX_BJDXH = XLXSBJDMX_XH " +
                        " and isnull(XLXSBJYLZDMX_BJDXH,0) <> 0 and isnull(XLXSBJYLZD_WPID,' ') <> ' '" +
                    " and ((isnull(XLXSBJYLZD_WPID,' ') <> '0060' and isnull(XLXSBJYLZD_WPID,' ') <> 'ZZZZ') or isnull(XLXSBJYLZDMX_BZDBZ,'N') <>'Y') )");

            // One parameter value binds both uses of :pXLXSBJDMX_BJDID, in the outer where clause
            // and in the subquery.
            SQL.ParamByName("pXLXSBJDMX_BJDID").Value = sBJDID;
            DataSet QueryDataSet = db.OpenDataSet(SQL);
            // When no line qualifies, because none was selected or all are on requisitions, no
            // recalculation, snapshot or delete happens. The standard update is skipped as well.
            if (QueryDataSet.Tables[0].Rows.Count > 0)
            {          
                // The snapshot timestamp comes from the server clock.
                DateTime dTime = MISproUtils.GetServerTime();
                // Next free snapshot ID: if the largest V_BJDXH_ID is 41, this batch uses 42.
                // Every snapshot row of this call shares it, it is passed to UpdateXDXLBZID and
                // UpdateBJDMX, and the final delete removes rows by it.
                int iID = CMISproDataBase.GetMaxXH("DBERP", "V_BJDXH", "V_BJDXH_ID","") + 1;
                SQL.Clear();
                // Records the numbers of the lines being adjusted under iID, using the same filter
                // as the select. Distinct keeps one row per line number.
                SQL.Add(" insert into V_BJDXH(V_BJDXH_ID,V_BJDXH_TIMESTAMP,V_BJDXH_BJDID,V_BJDXH_BJDXH )");
                SQL.Add(" select distinct :pID,:pTime,XLXSBJDMX_BJDID, XLXSBJDMX_XH ");
                SQL.Add(" from XLXSBJDMX ");
                SQL.Add("   where 1 = 1 and XLXSBJDMX_BJDID=:pXLXSBJDMX_BJDID ");
                if (!sBJDXHList.Trim().Equals(""))
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                SQL.Add(" and not exists (select 1 from XLXSBJYLZDMX " +
                            " left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH " +
                            " where XLXSBJYLZD_BJDID = :pXLXSBJDMX_BJDID and XLXSBJYLZDMX_BJDXH = XLXSBJDMX_XH " +
                            " and isnull(XLXSBJYLZDMX_BJDXH,0) <> 0 and isnull(XLXSBJYLZD_WPID,' ') <> ' '" +
                        " and ((isnull(XLXSBJYLZD_WPID,' ') <> '0060' and isnull(XLXSBJYLZD_WPID,' ') <> 'ZZZZ') or isnull(XLXSBJYLZDMX_BZDBZ,'N') <>'Y') )");

                SQL.ParamByName("pID").Value = iID;
                SQL.ParamByName("pTime").Value = dTime;
                SQL.ParamByName("pXLXSBJDMX_BJDID").Value = sBJDID;
                db.ExecSQL(SQL);

                // Pricing category settings are read once, from the category currently on the
                // page. They supply several pricing arguments and the material-type and decimal
                // settings used later.
                PricingCategoryInfo info = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

                double fZLHJ = 0;
                string sJCLLX_LJ = "";
                string sJCLLX_BJ = "";
                string sCPBJMRXSWS = "";
                string sWGCPBZ = "";
                string sJGFBZ = "";
                try
                {
                    // From here to CommitTrans each step uses this db and SQL builder, including
                    // the helpers, which receive both as arguments.
                    db.BeginTrans();
                    sAfterSQL = "2";
                    SQL.Clear();
                    SQL.Add("update XLXSBJDMX set  ");
                    SQL.Add("   XLXSBJDMX_XLBZID= :pXLXSBJDMX_XLBZID,XLXSBJDMX_DZSC=:pDZSC, ");
                    SQL.Add("   XLXSBJDMX_WHR= :pWHR, XLXSBJDMX_WHRID=:pWHRID,XLXSBJDMX_WHSJ = :pWHSJ ");
                    SQL.Add("   where 1 = 1 and XLXSBJDMX_BJDID=:pXLXSBJDMX_BJDID ");
                    if (!sBJDXHList.Trim().Equals(""))
                        SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                    // This filter skips lines already on a material requisition of this quote with a
                    // non-blank WPID. The one exception is a row whose WPID is '0060' or 'ZZZZ' and whose
                    // BZDBZ is 'Y'; such lines are still adjusted. The same text appears in the update,
                    // the select and the V_BJDXH insert, and all three copies must stay identical.
                    // Otherwise the standard is changed on one set of lines and prices are recalculated on
                    // another.
                    SQL.Add(" and not exists (select 1 from XLXSBJYLZDMX " +
                                " left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH " +
                                " where XLXSBJYLZD_BJDID = :pXLXSBJDMX_BJDID and XLXSBJYLZDMX_BJDXH = XLXSBJDMX_XH " +
                                " and isnull(XLXSBJYLZDMX_BJDXH,0) <> 0 and isnull(XLXSBJYLZD_WPID,' ') <> ' '" +
                            " and ((isnull(XLXSBJYLZD_WPID,' ') <> '0060' and isnull(XLXSBJYLZD_WPID,' ') <> 'ZZZZ') or isnull(XLXSBJYLZDMX_BZDBZ,'N') <>'Y') )");

                    SQL.ParamByName("pXLXSBJDMX_BJDID").Value = sBJDID;
                    // The same txtPLSZBZID value is used as sXLBZID for every line in both loops,
                    // so pricing uses the new standard.
                    SQL.ParamByName("pXLXSBJDMX_XLBZID").Value = txtPLSZBZID.Value.Trim();
                    SQL.ParamByName("pDZSC").Value = sDZSC;
                    SQL.ParamByName("pWHR").Value = CurSession.UserName;
                    SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                    // The maintenance time here comes from the web server clock, while JGBBJGXSJ
                    // below uses MISproUtils.GetServerTime().
                    SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                    db.ExecSQL(SQL);

                    Dictionary<string, string> Args = new Dictionary<string, string>();
                    // These five results are declared once and passed by ref for each line.
                    // UpdateQuoteDetailAmounts sets them, and the line update below writes them
                    // back.
                    double fJGBBJ = 0;
                    double fJGBJJ = 0;
                    double fCLCB = 0;
                    double fBJDHQCLCB = 0;
                    double fCLZL = 0;
                    for (int Loop = 0; Loop < QueryDataSet.Tables[0].Rows.Count; Loop++)
                    {
                        sXH = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_XH"].ToString().Trim();
                        sXLXHID = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_XLXHID"].ToString().Trim();
                        sXLGGID = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_XLGGID"].ToString().Trim();
                        sXLBZID = txtPLSZBZID.Value.Trim();
                        sDYDJID = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_DYDJID"].ToString().Trim();
                        // XLBZID is the newly chosen standard written above, so the line's new
                        // standard is what is stored as XDXLBZID.
                        sBJDHQLY = sXLBZID;
                        // Args is cleared and refilled for each line. Apart from the line number,
                        // quantity and unit, the values come from page controls and the category
                        // info, so every line is priced with the header as it stands on the page
                        // at click time.
                        Args.Clear();
                        Args.Add("sXH", sXH);
                        Args.Add("fBJSL", QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_BJSL"].ToString().Trim());
                        Args.Add("sJLDW", QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_JLDW"].ToString().Trim());
                        Args.Add("iXSWS", SalesDecimalPlaces.ToString().Trim());
                        Args.Add("sXSQYID", SalesAreaCombo.SelectedValue.Trim());
                        Args.Add("sBJFLID", CategoryCombo.SelectedValue.Trim());
                        Args.Add("sJGBID", InstitutionCombo.SelectedValue.Trim());
                        Args.Add("sBJDHQLY", info.QuoteAcquireSource);
                        Args.Add("sBJRQ", QuoteDate.Text.Trim());
                        Args.Add("sJGBIDS", txtJGBIDS.Text.Trim());
                        // The checkbox is passed as "Y" or "N" under the key fJZBJHS.
                        Args.Add("fJZBJHS", (BaseQuoteCheck.Checked ? "Y" : "N"));
                        Args.Add("sLJJCLLX", info.AccessoryMaterialType);
                        Args.Add("sJCLLX", info.QuoteBaseMaterialType);
                        Args.Add("sBJLY", txtBJLY.Text.Trim());
                        Args.Add("sJSBLFS", SettlementMethod.Text.Trim());
                        Args.Add("sTZCLHQ", info.InvestMaterialFetch);
                        Args.Add("sJGCIDS", ClassIdList.Text.Trim());
                        Args.Add("sJGBTJYS", PriceRuleText.Text.Trim());
                        Args.Add("sTBJCLID", info.SubstituteMaterialId);
                        Args.Add("sLBJCLID", info.LinkedMaterialId);
                        Args.Add("sTJ", CopperPrice.Text.Trim());
                        Args.Add("sLJ", AluminumPrice.Text.Trim());
                        Args.Add("sBJU003", GetOption(100860000, "BJU003"));
                        Args.Add("sBJU018", GetOption(100860000, "BJU018"));
                        // Both flags are reset to "N" before each call, so a value returned by ref
                        // for one line is not carried into the next.
                        sWGCPBZ = "N";
                        sJGFBZ = "N";

                        // A new dictionary per line means a line for which the calculation returns
                        // no values skips the factor update below.
                        Dictionary<string, double> ValueList = new Dictionary<string, double>();
                        
                        // Computes the line's prices, costs, weight and flags from model, spec,
                        // standard, voltage grade and Args. The results come back through the ref
                        // parameters, and ValueList carries the factor values.
                        XLBJDUtils.UpdateQuoteDetailAmounts(db, SQL, sBJDID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, Args,
                            ref fJGBBJ, ref fJGBJJ, ref fCLCB, ref fBJDHQCLCB, ref fCLZL, ref ValueList, ref sWGCPBZ, ref sJGFBZ);
                        // The indexers below need all twenty keys JZ01 to JZ20. If one is missing,
                        // a KeyNotFoundException reaches the catch and the whole batch is rolled
                        // back.
                        if (ValueList.Count > 0)
                        {
                            SQL.Clear();
                            // Updates only an existing XLXSBJDJJYZ row for this quote and line; if
                            // none exists, the statement changes nothing.
                            SQL.Add("update XLXSBJDJJYZ set XLXSBJDJJYZ_YZZ01=:pYZZ01,XLXSBJDJJYZ_YZZ02=:pYZZ02,XLXSBJDJJYZ_YZZ03=:pYZZ03,XLXSBJDJJYZ_YZZ04=:pYZZ04,XLXSBJDJJYZ_YZZ05=:pYZZ05,");
                            SQL.Add("                       XLXSBJDJJYZ_YZZ06=:pYZZ06,XLXSBJDJJYZ_YZZ07=:pYZZ07,XLXSBJDJJYZ_YZZ08=:pYZZ08,XLXSBJDJJYZ_YZZ09=:pYZZ09,XLXSBJDJJYZ_YZZ10=:pYZZ10,XLXSBJDJJYZ_YZZ11=:pYZZ11,XLXSBJDJJYZ_YZZ12=:pYZZ12,XLXSBJDJJYZ_YZZ13=:pYZZ13,XLXSBJDJJYZ_YZZ14=:pYZZ14,XLXSBJDJJYZ_YZZ15=:pYZZ15,XLXSBJDJJYZ_YZZ16=:pYZZ16,XLXSBJDJJYZ_YZZ17=:pYZZ17,XLXSBJDJJYZ_YZZ18=:pYZZ18,XLXSBJDJJYZ_YZZ19=:pYZZ19,XLXSBJDJJYZ_YZZ20=:pYZZ20 ");
                            SQL.Add(" where XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=:pBJDXH");
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pBJDXH").Value = sXH;
                            SQL.ParamByName("pYZZ01").Value = ValueList["JZ01"];
                            SQL.ParamByName("pYZZ02").Value = ValueList["JZ02"];
                            SQL.ParamByName("pYZZ03").Value = ValueList["JZ03"];
                            SQL.ParamByName("pYZZ04").Value = ValueList["JZ04"];
                            SQL.ParamByName("pYZZ05").Value = ValueList["JZ05"];
                            SQL.ParamByName("pYZZ06").Value = ValueList["JZ06"];
                            SQL.ParamByName("pYZZ07").Value = ValueList["JZ07"];
                            SQL.ParamByName("pYZZ08").Value = ValueList["JZ08"];
                            SQL.ParamByName("pYZZ09").Value = ValueList["JZ09"];
                            SQL.ParamByName("pYZZ10").Value = ValueList["JZ10"];
                            SQL.ParamByName("pYZZ11").Value = ValueList["JZ11"];
                            SQL.ParamByName("pYZZ12").Value = ValueList["JZ12"];
                            SQL.ParamByName("pYZZ13").Value = ValueList["JZ13"];
                            SQL.ParamByName("pYZZ14").Value = ValueList["JZ14"];
                            SQL.ParamByName("pYZZ15").Value = ValueList["JZ15"];
                            SQL.ParamByName("pYZZ16").Value = ValueList["JZ16"];
                            SQL.ParamByName("pYZZ17").Value = ValueList["JZ17"];
                            SQL.ParamByName("pYZZ18").Value = ValueList["JZ18"];
                            SQL.ParamByName("pYZZ19").Value = ValueList["JZ19"];
                            SQL.ParamByName("pYZZ20").Value = ValueList["JZ20"];
                            db.ExecSQL(SQL);
                        }

                        // Writes the recalculated figures to the line. JGBBJTZ and BJDHQCLCBTZ are
                        // set back to 'N' for every adjusted line.
                        SQL.Clear();
                        SQL.Add("update XLXSBJDMX set ");
                        SQL.Add("   XLXSBJDMX_JGBBJ = :pJGBBJ, ");
                        SQL.Add("   XLXSBJDMX_JGBBJTZ = 'N', ");
                        SQL.Add("   XLXSBJDMX_JGBBJGXSJ=:pJGBBJGXSJ," );
                        SQL.Add("   XLXSBJDMX_JGBJJ = :pJGBJJ, ");
                        SQL.Add("   XLXSBJDMX_CLCB = :pCLCB, ");
                        SQL.Add("   XLXSBJDMX_BJDHQCLCB = :pBJDHQCLCB, ");
                        SQL.Add("   XLXSBJDMX_BJDHQCLCBTZ = 'N', ");
                        SQL.Add("   XLXSBJDMX_WGCPBZ = :pWGCPBZ, ");
                        SQL.Add("   XLXSBJDMX_JGFBZ = :pJGBZ, ");
                        SQL.Add("   XLXSBJDMX_CLZL = :pCLZL, ");
                        SQL.Add("   XLXSBJDMX_XDXLBZID = :pXDXLBZID ");
                        SQL.Add(" where 1=1 ");
                        SQL.Add("   and XLXSBJDMX_BJDID = :pBJDID ");
                        SQL.Add("   and XLXSBJDMX_XH = :pXH ");
                        SQL.ParamByName("pJGBBJ").Value = fJGBBJ;
                        // Each line gets its own server timestamp, read at the moment it is
                        // written.
                        SQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
                        SQL.ParamByName("pJGBJJ").Value = fJGBJJ;
                        SQL.ParamByName("pCLCB").Value = fCLCB;
                        SQL.ParamByName("pBJDHQCLCB").Value = fBJDHQCLCB;
                        SQL.ParamByName("pCLZL").Value = fCLZL;
                        SQL.ParamByName("pWGCPBZ").Value = sWGCPBZ;
                        SQL.ParamByName("pJGBZ").Value = sJGFBZ;
                        SQL.ParamByName("pXDXLBZID").Value = sBJDHQLY;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pXH").Value = sXH;

                        db.ExecSQL(SQL);
                    }

                    // Receives the snapshot ID so it works on the lines recorded in V_BJDXH. It
                    // also gets sAfterSQL by ref and may change the marker.
                    XLBJDUtils.UpdateXDXLBZID(db, SQL, sBJDID, "", 0, iID, ref sAfterSQL); //更新下达协议标志


                    sAfterSQL = "3";

                    // Header values are read once; they are the same for every line in the second
                    // loop.
                    sBJFLID = CategoryCombo.SelectedValue.Trim();
                    sXSQYID = SalesAreaCombo.SelectedValue.Trim();
                    string sPJLX = BillTypeComboBox.SelectedValue.Trim();
                    string sFKQXNR = PaymentTermCombo.SelectedValue.Trim();
                    string sSYDWId = SalesUnitComboBox.SelectedValue.Trim();
                    for (int Loop = 0; Loop < QueryDataSet.Tables[0].Rows.Count; Loop++)
                    {
                        // WGCPBZ comes from the select made before the update, not from the
                        // sWGCPBZ returned for the line in the first loop.
                        sWGCPBZ = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_WGCPBZ"].ToString().Trim();
                        sXH = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_XH"].ToString().Trim();
                        sXLXHID = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_XLXHID"].ToString().Trim();
                        sXLGGID = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_XLGGID"].ToString().Trim();
                        sXLBZID = txtPLSZBZID.Value.Trim();
                        sDYDJID = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_DYDJID"].ToString().Trim();
                        sXLYSID = QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_XLYSID"].ToString().Trim();
                        // The quoted quantity is passed as a number. Line number and quantity are
                        // converted from text with CMISproConvert.
                        fZLHJ = CMISproConvert.StrToFloat(QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_BJSL"].ToString().Trim());
                        // Runs once for each adjusted line, with the new standard and the line's
                        // own model, spec, voltage grade, unit and XLYSID.
                        XLBJDUtils.InsertXLXSBJDYZZ0(db, SQL,
                            sBJFLID, sBJDID, CMISproConvert.StrToInt(sXH), fZLHJ,
                            sXLXHID, sXLGGID, sXLBZID, sDYDJID, sXSQYID,
                            sPJLX, sFKQXNR, sSYDWId, QueryDataSet.Tables[0].Rows[Loop]["XLXSBJDMX_JLDW"].ToString().Trim(),
                            GetOption(100860000, "BJU003"), sWGCPBZ, sXLYSID);
                    }
                    
                    sAfterSQL = "4";

                    // Runs once for the whole quote, not per line, in insert mode with the current
                    // institution, user and the BJU003 option.
                    InsertCLCBandJJYZ(TControlState.Insert, sBJDID, InstitutionCombo.SelectedValue.Trim(), CurSession.UserId,
                        CurSession.UserName, GetOption(100860000, "BJU003"), BaseQuoteCheck.Checked);

                    sAfterSQL = "5";

                    sJCLLX_LJ = info.AccessoryMaterialType;
                    sJCLLX_BJ = info.QuoteBaseMaterialType;
                    sCPBJMRXSWS = info.ProductQuoteDecimals;

                    // Runs over the quote with the category's decimal and material-type settings.
                    // The snapshot ID is passed so the helper can identify this batch.
                    XLBJDUtils.UpdateBJDMX(db, SQL, sBJFLID, sBJDID, SalesDecimalPlaces, sJCLLX_BJ, sJCLLX_LJ, sCPBJMRXSWS, "", 0, false, 
                        false, false, "", DateTime.MinValue, false, iID);

                    sAfterSQL = "6";

                    // Runs after the line data has been rewritten, with the BJU002 and BJU003
                    // options.
                    XLBJDCalcUtils.Check_UpdBJSLYZZ(db, SQL, sBJDID, sBJFLID, GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"));

                    sAfterSQL = "7";

                    // The grid refresh and the message run before CommitTrans, so the refresh
                    // happens while the transaction is still open. If the commit throws, the catch
                    // adds the error message as well.
                    btnRefreshDRBJDMX_Click(null, null);
                    ShowMessage("调整完成！");

                    db.CommitTrans();
                }
                catch (Exception Error)
                {
                    // Rollback undoes steps "2" to "7", including the standard update. The V_BJDXH
                    // insert was executed before BeginTrans.
                    db.RollbackTrans();
                    // The message carries the progress marker and the full exception text,
                    // separated by "|".
                    ShowMessage("批量调整标准出现异常，请联系系统管理员。详细信息：" + sAfterSQL + "|" + Error.ToString().Trim());
                }

                // Runs after both the commit path and the rollback path. It removes only this
                // call's snapshot rows, matched by iID and quote ID.
                SQL.Clear();
                SQL.Add("delete from V_BJDXH where V_BJDXH_ID=:pVID and V_BJDXH_BJDID =:pBJDID ");
                SQL.ParamByName("pVID").Value = iID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                db.ExecSQL(SQL);
            }

        }

        #endregion



        #region 报价总金额

        /// <summary>
        /// Refuses when the quote has any XLXSBJDBDMX row whose BDBZ is not '0'. Otherwise it opens
        /// the total-amount dialog with the quote totals, the selected lines, a first adjustable
        /// line and the category display flags.
        /// </summary>
        protected void lblZJE_Click(object sender, EventArgs e)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(db);
            // Only existence matters, so the query stops at the first match.
            SQL.Add("select  top 1 XLXSBJDBDMX_BJDID from XLXSBJDBDMX where XLXSBJDBDMX_BJDID = :pBJDID and XLXSBJDBDMX_BDBZ <> '0' ");
            SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
            if (db.OpenDataSet(SQL).Tables[0].Rows.Count > 0)
            {
                ShowMessage("已经存在比对报价记录，不允许调整报价总金额！");
            }
            else
            {
                PricingCategoryInfo info = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());            


                TPageParams Params = new TPageParams();
                Params.UrlPath = "XLBJD_ZJEInfo.aspx";
                Params.AddString("BJDID", txtBJDID.Text.Trim());
                Params.AddString("iXSWS", SalesDecimalPlaces.ToString().Trim());
                Params.AddString("ZJE", TotalAmount.Value.ToString().Trim());
                Params.AddString("YSFY", txtYSFY.Value.ToString().Trim());
                Params.AddString("BJHYF", info.QuoteShippingFee);
                List<string> Selected = new List<string>();
                Selected.Clear();
                // Stays "0" when no line qualifies as the first adjustable one.
                string sFirstXH = "0";
                string sBJDSelectedXH = "";
                string sBJDSelectedXH_GX_SD = "";
                string sBJDSelectedXH_GX_WSD = "";
                if (QuoteDetailGrid.CheckBox && !string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
                {
                    // CheckedRows is a comma-separated list of grid row indexes, which are mapped
                    // to line numbers through the grid.
                    string[] Array = QuoteDetailGrid.CheckedRows.Split(',');
                    foreach (string Item in Array)
                    {
                        int nRow = CMISproConvert.StrToInt(Item.Trim());
                        string sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", nRow);
                        // Selected takes every checked row's number, even "" or "0", while the
                        // three lists below skip those values.
                        Selected.Add(sXH);
                        if (!sXH.Equals("") && !sXH.Equals("0"))
                        {
                            sBJDSelectedXH = sBJDSelectedXH + sXH + ",";
                        }
                        if (!sXH.Equals("") && !sXH.Equals("0"))
                        {
                            // Checked lines are split by BJSDBZ. Lines marked "Y" go to the _SD
                            // list and all others go to the _WSD list.
                            if (QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSDBZ", nRow).ToString().Trim().Equals("Y"))
                            {
                                sBJDSelectedXH_GX_SD = sBJDSelectedXH_GX_SD + sXH + ",";
                            }
                            else
                            {
                                sBJDSelectedXH_GX_WSD = sBJDSelectedXH_GX_WSD + sXH + ",";
                            }
                        }                        
                    }                    
                }
                sBJDSelectedXH = sBJDSelectedXH.TrimStart(',');
                sBJDSelectedXH = sBJDSelectedXH.TrimEnd(',');
                sBJDSelectedXH_GX_SD = sBJDSelectedXH_GX_SD.TrimStart(',');
                sBJDSelectedXH_GX_SD = sBJDSelectedXH_GX_SD.TrimEnd(',');
                sBJDSelectedXH_GX_WSD = sBJDSelectedXH_GX_WSD.TrimStart(',');
                sBJDSelectedXH_GX_WSD = sBJDSelectedXH_GX_WSD.TrimEnd(',');

                // Any checked row makes GXMX "Y", even if none of its numbers reached the lists.
                if (Selected.Count != 0)
                {
                    Params.AddString("GXMX", "Y");
                    Params.AddString("sBJDXHList", sBJDSelectedXH);
                    Params.AddString("sBJDXHList_GX_SD", sBJDSelectedXH_GX_SD);
                    Params.AddString("sBJDXHList_GX_WSD", sBJDSelectedXH_GX_WSD);
                    // Picks the first new row whose BJSL text is neither "0" nor empty and whose
                    // BJSDBZ is not "Y", limited to the checked lines.
                    foreach (GridViewRow Item in QuoteDetailGrid.NewRows) 
                    {
                        if (!QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSL", Item).ToString().Trim().Equals("0") &&
                            !QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSL", Item).ToString().Trim().Equals("") &&
                            !QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSDBZ", Item).ToString().Trim().Equals("Y"))
                        {
                            if (Selected.Contains(QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", Item).ToString().Trim()))
                            {
                                sFirstXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", Item).ToString().Trim();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Params.AddString("GXMX", "N");
                    // With nothing checked, the same test runs over all new rows, with no
                    // restriction on selection.
                    foreach (GridViewRow Item in QuoteDetailGrid.NewRows)
                    {
                        if (!QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSL", Item).ToString().Trim().Equals("0") &&
                            !QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSL", Item).ToString().Trim().Equals("") &&
                            !QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSDBZ", Item).ToString().Trim().Equals("Y"))
                        {
                            sFirstXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", Item).ToString().Trim();
                            break;
                        }
                    }
                }                
                Params.AddString("FirstXH", sFirstXH);
                // The quote factor fields are filled from the category only when BjdFactorBox is
                // empty. Once set, later clicks reuse the page values, and each of the eight keys
                // must be present in the returned dictionary.
                if (BjdFactorBox.Text.Trim().Equals(""))
                {
                    Dictionary<string, string> Array = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                    BjdFactorBox.Text = Array["BJDYZ"];
                    txtTJYSList.Text = Array["TJYSList"];
                    txtYZWPIDList.Text = Array["YZWPIDList"];
                    txtReadOnlyYZ.Text = Array["ReadOnlyYZ"];
                    txtZDWPIDList.Text = Array["ZDWPIDList"];
                    ApprovalFactorIdBox.Text = Array["PFYZ"];
                    BomFactorBox.Text = Array["BTYZ"];
                    SalesAmountBox.Text = Array["XSJEYZ"];
                }

                // Category settings are passed as "Y"/"N" flags or as their raw values.
                Params.AddString("XSBJDHQLJ", info.HasQuoteAcquirePath() ? "Y" : "N");
                Params.AddString("XSLJ", info.HasAccessory() ? "Y" : "N");
                Params.AddString("XSJJ", info.XSJGBJJChecked() ? "Y" : "N");
                Params.AddString("XSJCL", info.HasBaseMaterial() ? "Y" : "N");
                Params.AddString("XSLJJCL", info.HasAccessoryMaterial() ? "Y" : "N");
                Params.AddString("XSJSJ", info.HasCalcFormula() ? "Y" : "N");
                Params.AddString("JCLLX", info.QuoteBaseMaterialType);
                Params.AddString("LJJCLLX", info.AccessoryMaterialType);
                Params.AddString("XSTZJG", info.ShowInvestProductQuote);
                Params.AddString("XSTZZDXJ", info.ShowInvestMinSub);
                Params.AddString("XSTZJE", info.ShowInvestQuoteAmount);
                Params.AddString("CPBJMRXSWS", info.ProductQuoteDecimals);
                Params.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
                // The dialog receives the client ID of btnRefresh1 on this page.
                Params.AddString("btnRefresh1", btnRefresh1.ClientID.Trim());

                OpenDialog(Params);
            }
        }

        #endregion

        #region 处理数量

        /// <summary>
        /// Opens the quantity list for the quote. IsJGEJGB on the selected institution chooses
        /// between the JGE page and the standard page.
        /// </summary>
        protected void linkZZL_Click(object sender, EventArgs e)
        {
            TPageParams Params = new TPageParams();
            if (XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                Params.UrlPath = "../Components/N_XLBJCL/XLBJD_JGECLZLList.aspx";
            else
                Params.UrlPath = "../Components/N_XLBJCL/XLBJD_CLZLList.aspx";

            Params.AddString("BJDID", txtBJDID.Text.Trim());

            OpenModuleDialog(102579012, Params);
        }

        protected void lblZLGZCLS_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo info = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            // Passes the quote ID and the category's QualityRuleCount to the list page.
            OpenDialogPage("XLBJD_ZLGZCLList.aspx", new string[] { 
            "BJDID=" + txtBJDID.Text.Trim(), 
            "ZLGZCLS=" + info.QualityRuleCount });
        }

        #endregion

        #region 上级系统链接

        /// <summary>
        /// Opens the project linked to the quote. If the project has a workflow, it opens in edit
        /// mode with that workflow. Otherwise, if the quote has a project name, it opens in append
        /// mode prefilled from the quote. If neither applies, it does nothing.
        /// </summary>
        protected void linkXM_Click(object sender, EventArgs e)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(db);
            SQL.Add("select XLXSBJD_XMID,XLXSBJD_KH,XLXSBJD_XMMC,YXXM_WFID, YXXM_WFINST ");
            SQL.Add("from XLXSBJD ");
            // Because of the left join, a quote without a matching YXXM row still returns a row,
            // with the YXXM columns empty.
            SQL.Add("left join YXXM on YXXM_XMID = XLXSBJD_XMID ");
            SQL.Add("where XLXSBJD_BJDID = :pBJDID ");
            SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
            DataSet QueryDataSet = db.OpenDataSet(SQL);
            if (QueryDataSet.Tables[0].Rows.Count > 0)
            {
                TPageParams Param;
                // A DBNull workflow ID converts to "", so an unmatched project takes the append
                // branch.
                if (!QueryDataSet.Tables[0].Rows[0]["YXXM_WFID"].ToString().Trim().Equals(""))
                {
                    Param = new TPageParams();
                    Param.CallAction = TPageCallAction.paCEdit;
                    Param.UrlPath = "../Components/N_SQXM/SQXMDJInfo.aspx";
                    Param.AddString("YXXM_XMID", QueryDataSet.Tables[0].Rows[0]["XLXSBJD_XMID"].ToString().Trim());
                    Param.AddString("WFID", QueryDataSet.Tables[0].Rows[0]["YXXM_WFID"].ToString().Trim());
                    Param.AddString("WFInst", QueryDataSet.Tables[0].Rows[0]["YXXM_WFINST"].ToString().Trim());
                    OpenModuleDialog(100958000, Param);
                }
                else
                {
                    if (!QueryDataSet.Tables[0].Rows[0]["XLXSBJD_XMMC"].ToString().Trim().Equals(""))
                    {
                        Param = new TPageParams();
                        Param.CallAction = TPageCallAction.paCAppend;
                        Param.UrlPath = "../Components/N_SQXM/SQXMDJInfo.aspx";
                        Param.AddString("XLXSBJD_BJDID", txtBJDID.Text.Trim());
                        Param.AddString("XLXSBJD_KH", QueryDataSet.Tables[0].Rows[0]["XLXSBJD_KH"].ToString().Trim());
                        Param.AddString("XLXSBJD_XMMC", QueryDataSet.Tables[0].Rows[0]["XLXSBJD_XMMC"].ToString().Trim());
                        // The client ID of RefreshCostButton is passed with the append dialog.
                        OpenModuleDialog(100958000, Param, RefreshCostButton.ClientID);
                    }
                }
            }
        }

        #endregion

        #region 帮助类

        protected void lblFKSM_Click(object sender, EventArgs e)
        {
            // Opens the message-definition helper for field code FKSM. It passes the client IDs of
            // FieldCodeHidden, txtSMID and btnCODECLASS as parameters.
            OpenDialogPageTitle("XLBJD_MsgDefList.aspx", "付款说明信息类助手",
                new string[] {
                    "XLXSBJSM_ZDM=FKSM",
                    "txtZDM=" + FieldCodeHidden.ClientID,
                    "txtSMID="+txtSMID.ClientID,
                    "btnCODECLASS="+btnCODECLASS.ClientID.Trim()
                 });
        }


        #endregion
    }
}
