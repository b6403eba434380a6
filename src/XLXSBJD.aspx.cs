/*
 * Copies a quote's dependent data from an earlier quote onto a new one, but only when the page is
 * in copy state "C". The old quote's id comes from txtOLDBJDID2 and the new quote's id from
 * txtBJDID. The work is a chain of INSERT ... SELECT, UPDATE and MERGE statements, built one at a
 * time in the shared SQL builder and run through dberp. Each statement reads rows keyed by the old
 * id and writes them under the new id, stamping the current session user and time as maintainer.
 * Which tables are copied, and how, depends on page fields (CanCopyMX, bWQFZ, the combo
 * selections) compared with the old header row in dsOLDBJD, and on settings in bidCategory and
 * pzxx. After copying, one follow-up calculation runs through XLBJDCalcUtils or XLBJDUtils and is
 * reported with ShowMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using BraraRia.N_MODEL.Models;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPROAS.Data;
using BraraRia.N_CONTROL;
using BraraRia.N_CONTROL.Controls;
using BraraRia.N_WORKFLOW;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Runs as one long sequence with no early return and no result; everything it changes is
        /// in the database. Every block follows the same order: Clear the shared SQL builder, Add
        /// the statement text, set each :p parameter by name, then ExecSQL. A block that skipped
        /// Clear would append its text to the previous statement's. The new header row must already
        /// exist, because the first statements only UPDATE XLXSBJD for the new id and would
        /// otherwise change nothing.
        /// </summary>
        private void CopyDetailRowsForCopy()
        {
            // Only the copy state "C" does anything here; any other value of ctrlState leaves the
            // new quote untouched.
            if (ctrlState.Value.Equals("C") == true)
            {
                //基本信息
                if (dsOLDBJD.Tables[0].Rows.Count > 0)
                {
                    //添加备注复制
                    #region " 更新备注信息 "
                    SQL.Clear();
                    // The remark field BJSM is copied with no emptiness check. An empty or null
                    // old remark therefore overwrites the new header's value with an empty string,
                    // since ToString on a database null gives an empty string.
                    SQL.Add("update XLXSBJD set XLXSBJD_BJSM=:pBJSM");
                    SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                    SQL.ParamByName("pBJSM").Value = dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_BJSM"].ToString().Trim();
                    // The new id is read from the txtBJDID TextBox and trimmed. The same
                    // expression is repeated for every statement below, so all writes target the
                    // same quote.
                    SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                    dberp.ExecSQL(SQL);
                    #endregion

                    //备选说明
                    if (dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_BXSM"].ToString().Trim().Equals("") == false)
                    {
                        // Unlike BJSM above, BXSM is written only when the old value is non-blank
                        // after Trim. A blank old value leaves the new header's BXSM as it was.
                        SQL.Clear();
                        SQL.Add("update XLXSBJD set XLXSBJD_BXSM=:pBXSM");
                        SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                        SQL.ParamByName("pBXSM").Value = dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_BXSM"].ToString().Trim();
                        SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                        dberp.ExecSQL(SQL);
                    }

                    // Everything from here on runs only when CanCopyMX is exactly "Y": detail
                    // rows, side tables, YZZ0 rows, budget updates and the final calculation.
                    // Otherwise only the two header text fields above are copied.
                    if (CanCopyMX.Value.Equals("Y"))
                    {
                        // Chooses between two detail copies. The first is taken only when
                        // bidCategory.MinSubWeightDivision is non-empty, equals the old header's
                        // XLXSBJD_BJFLID, and bWQFZ is false. For example, an empty
                        // MinSubWeightDivision always falls to the else branch, whatever the old
                        // category. Both branches insert the same target columns and differ only
                        // in what four of them receive.
                        if (!bidCategory.MinSubWeightDivision.Equals("") && bidCategory.MinSubWeightDivision.Equals(dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim()) && !bWQFZ)
                        {
                            //基本报价单明细
                            SQL.Clear();
                            // The target column list must match the SELECT list below position by
                            // position. INSERT ... SELECT pairs columns by position, not by name,
                            // so adding a column means adding it in both lists at the same place.
                            SQL.Add(" insert into XLXSBJDMX( ");
                            SQL.Add("    XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID,XLXSBJDMX_XDXLXHID, XLXSBJDMX_XLGGID, ");
                            SQL.Add("    XLXSBJDMX_XLBZID,XLXSBJDMX_XDXLBZID, XLXSBJDMX_DYDJID, XLXSBJDMX_XLYSID, XLXSBJDMX_BJCP,XLXSBJDMX_GYKH,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,XLXSBJDMX_BJCPSD,XLXSBJDMX_WGCPBZ, ");
                            SQL.Add("    XLXSBJDMX_JLDW, XLXSBJDMX_BJSL, XLXSBJDMX_JGBBJ,XLXSBJDMX_LSJGBBJ,XLXSBJDMX_CJ, XLXSBJDMX_TZQZDXJ,XLXSBJDMX_TZZDXJ,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ, XLXSBJDMX_TZQBJJE,XLXSBJDMX_BJJE, XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_CLZL, ");
                            SQL.Add("    XLXSBJDMX_YXJJCL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_BJDHQCLCBTZ,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_BZ, XLXSBJDMX_DZSC,XLXSBJDMX_WHRID, XLXSBJDMX_WHR, XLXSBJDMX_WHSJ,");
                            SQL.Add("    XLXSBJDMX_TZBJJE,XLXSBJDMX_BJSDBZ,XLXSBJDMX_PJJE,XLXSBJDMX_JSYCBZ,XLXSBJDMX_CLCBJCLSDBZ,XLXSBJDMX_JMBGS,XLXSBJDMX_YXJG,XLXSBJDMX_YZ,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_FBH,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,XLXSBJDMX_BJJEXJ, ");
                            SQL.Add("    XLXSBJDMX_ZDXJ,XLXSBJDMX_ZDXJJCL,XLXSBJDMX_JSJG,XLXSBJDMX_JSJJE,XLXSBJDMX_JSJJCL,XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,XLXSBJDMX_BJLY,XLXSBJDMX_BJTJCZ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_JGBBJTZ,XLXSBJDMX_JGFBZ,XLXSBJDMX_ZDXJBJDID,XLXSBJDMX_ZDXJBJDXH ");
                            SQL.Add("   ) ");
                            SQL.Add("  select");
                            // The first selected value is the new id in place of the old
                            // XLXSBJDMX_BJDID, while XH is kept. Each copied row therefore keeps
                            // its row number under the new quote and stays aligned with the side
                            // tables copied below, which also keep their XH or BJDXH.
                            SQL.Add("    :pBJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID,XLXSBJDMX_XDXLXHID, XLXSBJDMX_XLGGID, ");
                            SQL.Add("    XLXSBJDMX_XLBZID,XLXSBJDMX_XDXLBZID, XLXSBJDMX_DYDJID, XLXSBJDMX_XLYSID, XLXSBJDMX_BJCP,XLXSBJDMX_GYKH,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,XLXSBJDMX_BJCPSD,XLXSBJDMX_WGCPBZ, ");
                            #region 明细自动下降前保持原备选
                            // By position, the old CPBJ lands in TZQZDXJ and a literal 0 lands in
                            // TZZDXJ; the alias on the 0 plays no part. For example, an old row
                            // with CPBJ 120 and TZZDXJ 5 becomes a new row with TZQZDXJ 120 and
                            // TZZDXJ 0, while CPBJ is also copied as 120 further along the list.
                            SQL.Add("    XLXSBJDMX_JLDW, XLXSBJDMX_BJSL, XLXSBJDMX_JGBBJ,XLXSBJDMX_LSJGBBJ, XLXSBJDMX_CJ,XLXSBJDMX_CPBJ,0 as XLXSBJDMX_TZZDXJ,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ, XLXSBJDMX_TZQBJJE,XLXSBJDMX_BJJE, XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_CLZL, ");
                            // The maintainer columns WHRID, WHR and WHSJ take the current session
                            // user and the current time instead of the old row's values.
                            SQL.Add("    XLXSBJDMX_YXJJCL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_BJDHQCLCBTZ,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_BZ, XLXSBJDMX_DZSC,:pWHRID, :pWHR, :pWHSJ,");
                            #endregion
                            SQL.Add("    XLXSBJDMX_TZBJJE,XLXSBJDMX_BJSDBZ,XLXSBJDMX_PJJE,XLXSBJDMX_JSYCBZ,XLXSBJDMX_CLCBJCLSDBZ,XLXSBJDMX_JMBGS,XLXSBJDMX_YXJG,XLXSBJDMX_YZ,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_FBH,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,XLXSBJDMX_BJJEXJ, ");
                            // The last two values are the old row's own BJDID and XH, which land
                            // in ZDXJBJDID and ZDXJBJDXH. For example, copying row XH 3 of old
                            // quote Q1 gives a new row with ZDXJBJDID Q1 and ZDXJBJDXH 3, pointing
                            // back at its source row.
                            SQL.Add("    XLXSBJDMX_ZDXJ,XLXSBJDMX_ZDXJJCL,XLXSBJDMX_JSJG,XLXSBJDMX_JSJJE,XLXSBJDMX_JSJJCL,XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,XLXSBJDMX_BJLY,XLXSBJDMX_BJTJCZ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_JGBBJTZ,XLXSBJDMX_JGFBZ,XLXSBJDMX_BJDID,XLXSBJDMX_XH ");
                            SQL.Add("  from XLXSBJDMX");
                            // Only the old quote's rows are read. If the old quote has no detail
                            // rows, the insert adds nothing and the later steps still run.
                            SQL.Add(" where XLXSBJDMX_BJDID=:pOLDBJDID");
                            SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                            // The old id is bound exactly as held in the hidden field, without
                            // Trim.
                            SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                            SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                            SQL.ParamByName("pWHR").Value = CurSession.UserName;
                            // DateTime.Now is read again in each block, so the tables copied in
                            // one run can carry slightly different maintenance times.
                            SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                            dberp.ExecSQL(SQL);
                        }
                        else
                        {
                            //基本报价单明细
                            SQL.Clear();
                            // This branch inserts the same target columns as the other one; only
                            // the selected values differ.
                            SQL.Add(" insert into XLXSBJDMX( ");
                            SQL.Add("    XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID,XLXSBJDMX_XDXLXHID, XLXSBJDMX_XLGGID, ");
                            SQL.Add("    XLXSBJDMX_XLBZID,XLXSBJDMX_XDXLBZID, XLXSBJDMX_DYDJID, XLXSBJDMX_XLYSID, XLXSBJDMX_BJCP,XLXSBJDMX_GYKH,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,XLXSBJDMX_BJCPSD,XLXSBJDMX_WGCPBZ, ");
                            SQL.Add("    XLXSBJDMX_JLDW, XLXSBJDMX_BJSL, XLXSBJDMX_JGBBJ,XLXSBJDMX_LSJGBBJ,XLXSBJDMX_CJ, XLXSBJDMX_TZQZDXJ,XLXSBJDMX_TZZDXJ,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ, XLXSBJDMX_TZQBJJE,XLXSBJDMX_BJJE, XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_CLZL, ");
                            SQL.Add("    XLXSBJDMX_YXJJCL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_BJDHQCLCBTZ,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_BZ, XLXSBJDMX_DZSC,XLXSBJDMX_WHRID, XLXSBJDMX_WHR, XLXSBJDMX_WHSJ,");
                            SQL.Add("    XLXSBJDMX_TZBJJE,XLXSBJDMX_BJSDBZ,XLXSBJDMX_PJJE,XLXSBJDMX_JSYCBZ,XLXSBJDMX_CLCBJCLSDBZ,XLXSBJDMX_JMBGS,XLXSBJDMX_YXJG,XLXSBJDMX_YZ,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_FBH,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,XLXSBJDMX_BJJEXJ, ");
                            SQL.Add("    XLXSBJDMX_ZDXJ,XLXSBJDMX_ZDXJJCL,XLXSBJDMX_JSJG,XLXSBJDMX_JSJJE,XLXSBJDMX_JSJJCL,XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,XLXSBJDMX_BJLY,XLXSBJDMX_BJTJCZ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_JGBBJTZ,XLXSBJDMX_JGFBZ,XLXSBJDMX_ZDXJBJDID,XLXSBJDMX_ZDXJBJDXH");
                            SQL.Add("   ) ");
                            SQL.Add("  select");
                            SQL.Add("    :pBJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID,XLXSBJDMX_XDXLXHID, XLXSBJDMX_XLGGID, ");
                            SQL.Add("    XLXSBJDMX_XLBZID,XLXSBJDMX_XDXLBZID, XLXSBJDMX_DYDJID, XLXSBJDMX_XLYSID, XLXSBJDMX_BJCP,XLXSBJDMX_GYKH,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,XLXSBJDMX_BJCPSD,XLXSBJDMX_WGCPBZ, ");
                            // Here TZQZDXJ and TZZDXJ are copied unchanged from the old rows. The
                            // other branch instead moves CPBJ into TZQZDXJ and resets TZZDXJ to 0.
                            SQL.Add("    XLXSBJDMX_JLDW, XLXSBJDMX_BJSL, XLXSBJDMX_JGBBJ,XLXSBJDMX_LSJGBBJ,XLXSBJDMX_CJ, XLXSBJDMX_TZQZDXJ,XLXSBJDMX_TZZDXJ,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ, XLXSBJDMX_TZQBJJE,XLXSBJDMX_BJJE, XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_CLZL, ");
                            SQL.Add("    XLXSBJDMX_YXJJCL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_BJDHQCLCBTZ,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_BZ, XLXSBJDMX_DZSC,:pWHRID, :pWHR, :pWHSJ,");
                            SQL.Add("    XLXSBJDMX_TZBJJE,XLXSBJDMX_BJSDBZ,XLXSBJDMX_PJJE,XLXSBJDMX_JSYCBZ,XLXSBJDMX_CLCBJCLSDBZ,XLXSBJDMX_JMBGS,XLXSBJDMX_YXJG,XLXSBJDMX_YZ,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_FBH,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,XLXSBJDMX_BJJEXJ, ");
                            // ZDXJBJDID and ZDXJBJDXH are copied as they stand. A new row keeps
                            // whatever link its source row already had, and a source row with no
                            // link gives a new row with none.
                            SQL.Add("    XLXSBJDMX_ZDXJ,XLXSBJDMX_ZDXJJCL,XLXSBJDMX_JSJG,XLXSBJDMX_JSJJE,XLXSBJDMX_JSJJCL,XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,XLXSBJDMX_BJLY,XLXSBJDMX_BJTJCZ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_JGBBJTZ,XLXSBJDMX_JGFBZ,XLXSBJDMX_ZDXJBJDID,XLXSBJDMX_ZDXJBJDXH");
                            SQL.Add("  from XLXSBJDMX");
                            SQL.Add(" where XLXSBJDMX_BJDID=:pOLDBJDID");
                            SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                            SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                            SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                            SQL.ParamByName("pWHR").Value = CurSession.UserName;
                            SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                            dberp.ExecSQL(SQL);
                        }

                        //基本报价单明细,如果表价保留方式 代入时清空，不需复制明细的表价信息
                        if (pzxx.StatOrgAuxRatioFlag.Contains("3"))
                        {
                            // When the flag contains "3", every copied detail row whose BJLY is
                            // 'SSJGBBJ' is cleared. This test comes first, so a flag holding both
                            // "3" and "4" takes this branch.
                            SQL.Clear();
                            // The value written is a single space, not NULL and not an empty
                            // string, so later reads of BJLY see a non-null blank.
                            SQL.Add("update XLXSBJDMX set XLXSBJDMX_BJLY=' ' ");
                            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_BJLY='SSJGBBJ' ");
                            SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                            dberp.ExecSQL(SQL);
                        }
                        else if (pzxx.StatOrgAuxRatioFlag.Contains("4"))
                        {
                            // When the flag contains "4" but not "3", the same clearing happens
                            // only if sOldJGBID differs from the selected InstitutionCombo value.
                            // With an unchanged institution, the copied BJLY values stay as they
                            // were.
                            if (sOldJGBID != InstitutionCombo.SelectedValue.Trim())
                            {
                                SQL.Clear();
                                SQL.Add("update XLXSBJDMX set XLXSBJDMX_BJLY=' ' ");
                                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_BJLY='SSJGBBJ' ");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                dberp.ExecSQL(SQL);
                            }
                        }


                        //基本报价单订单技术要求
                        SQL.Clear();
                        // Copies XLXSBJDJJYZ rows under the new id. Its twenty YZZ columns are
                        // named by the loop below instead of being spelled out.
                        SQL.Add(" insert into XLXSBJDJJYZ( ");
                        string sXLBJYZZXM = "";
                        // Builds "XLXSBJDJJYZ_YZZ01,...,XLXSBJDJJYZ_YZZ20". For example, i=1 gives
                        // "XLXSBJDJJYZ_YZZ01," and i=20 gives "XLXSBJDJJYZ_YZZ20" with no trailing
                        // comma, so the list fits between the fixed columns.
                        for (int i = 1; i <= 20; i++)
                        {
                            // PadLeft(2,'0') turns 1 to 9 into "01" to "09" to match the column
                            // names; 10 to 20 are already two digits and stay as they are.
                            sXLBJYZZXM = sXLBJYZZXM + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
                        }
                        // The same string fills both the INSERT list and the SELECT list, which
                        // keeps them in the same order. Changing the loop bound changes both lists
                        // at once.
                        SQL.Add("    XLXSBJDJJYZ_BJDID,XLXSBJDJJYZ_XH," + sXLBJYZZXM + ",XLXSBJDJJYZ_YSJDZ");
                        SQL.Add("   ) ");
                        SQL.Add("  select :pBJDID,XLXSBJDJJYZ_XH," + sXLBJYZZXM + ",XLXSBJDJJYZ_YSJDZ  ");
                        SQL.Add("  from XLXSBJDJJYZ");
                        SQL.Add(" where XLXSBJDJJYZ_BJDID=:pOLDBJDID");
                        SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                        SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                        dberp.ExecSQL(SQL);

                        //材料成本
                        SQL.Clear();
                        // Copies the XLXSBJDCLCB rows under the new id: the product and unit
                        // fields, eighty CLSL, eighty CLDJ and eighty CLID columns, then the price
                        // and remark fields.
                        SQL.Add(" insert into XLXSBJDCLCB( ");
                        SQL.Add("        XLXSBJDCLCB_BJDID,XLXSBJDCLCB_XH,XLXSBJDCLCB_BJCP,XLXSBJDCLCB_JLDW,XLXSBJDCLCB_BJSL, ");
                        SQL.Add("        XLXSBJDCLCB_XLXHID,XLXSBJDCLCB_XLGGID,XLXSBJDCLCB_XLBZID,XLXSBJDCLCB_DYDJID,XLXSBJDCLCB_XLYSID,");
                        SQL.Add("        XLXSBJDCLCB_CLSL01,XLXSBJDCLCB_CLSL02,XLXSBJDCLCB_CLSL03,XLXSBJDCLCB_CLSL04,XLXSBJDCLCB_CLSL05,XLXSBJDCLCB_CLSL06,XLXSBJDCLCB_CLSL07,XLXSBJDCLCB_CLSL08,XLXSBJDCLCB_CLSL09,XLXSBJDCLCB_CLSL10,");
                        SQL.Add("        XLXSBJDCLCB_CLSL11,XLXSBJDCLCB_CLSL12,XLXSBJDCLCB_CLSL13,XLXSBJDCLCB_CLSL14,XLXSBJDCLCB_CLSL15,XLXSBJDCLCB_CLSL16,XLXSBJDCLCB_CLSL17,XLXSBJDCLCB_CLSL18,XLXSBJDCLCB_CLSL19,XLXSBJDCLCB_CLSL20,");
                        SQL.Add("        XLXSBJDCLCB_CLSL21,XLXSBJDCLCB_CLSL22,XLXSBJDCLCB_CLSL23,XLXSBJDCLCB_CLSL24,XLXSBJDCLCB_CLSL25,XLXSBJDCLCB_CLSL26,XLXSBJDCLCB_CLSL27,XLXSBJDCLCB_CLSL28,XLXSBJDCLCB_CLSL29,XLXSBJDCLCB_CLSL30,");
                        SQL.Add("        XLXSBJDCLCB_CLSL31,XLXSBJDCLCB_CLSL32,XLXSBJDCLCB_CLSL33,XLXSBJDCLCB_CLSL34,XLXSBJDCLCB_CLSL35,XLXSBJDCLCB_CLSL36,XLXSBJDCLCB_CLSL37,XLXSBJDCLCB_CLSL38,XLXSBJDCLCB_CLSL39,XLXSBJDCLCB_CLSL40,");
                        SQL.Add("        XLXSBJDCLCB_CLSL41,XLXSBJDCLCB_CLSL42,XLXSBJDCLCB_CLSL43,XLXSBJDCLCB_CLSL44,XLXSBJDCLCB_CLSL45,XLXSBJDCLCB_CLSL46,XLXSBJDCLCB_CLSL47,XLXSBJDCLCB_CLSL48,XLXSBJDCLCB_CLSL49,XLXSBJDCLCB_CLSL50,");
                        SQL.Add("        XLXSBJDCLCB_CLSL51,XLXSBJDCLCB_CLSL52,XLXSBJDCLCB_CLSL53,XLXSBJDCLCB_CLSL54,XLXSBJDCLCB_CLSL55,XLXSBJDCLCB_CLSL56,XLXSBJDCLCB_CLSL57,XLXSBJDCLCB_CLSL58,XLXSBJDCLCB_CLSL59,XLXSBJDCLCB_CLSL60,");
                        SQL.Add("        XLXSBJDCLCB_CLSL61,XLXSBJDCLCB_CLSL62,XLXSBJDCLCB_CLSL63,XLXSBJDCLCB_CLSL64,XLXSBJDCLCB_CLSL65,XLXSBJDCLCB_CLSL66,XLXSBJDCLCB_CLSL67,XLXSBJDCLCB_CLSL68,XLXSBJDCLCB_CLSL69,XLXSBJDCLCB_CLSL70,");
                        SQL.Add("        XLXSBJDCLCB_CLSL71,XLXSBJDCLCB_CLSL72,XLXSBJDCLCB_CLSL73,XLXSBJDCLCB_CLSL74,XLXSBJDCLCB_CLSL75,XLXSBJDCLCB_CLSL76,XLXSBJDCLCB_CLSL77,XLXSBJDCLCB_CLSL78,XLXSBJDCLCB_CLSL79,XLXSBJDCLCB_CLSL80,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ01,XLXSBJDCLCB_CLDJ02,XLXSBJDCLCB_CLDJ03,XLXSBJDCLCB_CLDJ04,XLXSBJDCLCB_CLDJ05,XLXSBJDCLCB_CLDJ06,XLXSBJDCLCB_CLDJ07,XLXSBJDCLCB_CLDJ08,XLXSBJDCLCB_CLDJ09,XLXSBJDCLCB_CLDJ10,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ11,XLXSBJDCLCB_CLDJ12,XLXSBJDCLCB_CLDJ13,XLXSBJDCLCB_CLDJ14,XLXSBJDCLCB_CLDJ15,XLXSBJDCLCB_CLDJ16,XLXSBJDCLCB_CLDJ17,XLXSBJDCLCB_CLDJ18,XLXSBJDCLCB_CLDJ19,XLXSBJDCLCB_CLDJ20,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ21,XLXSBJDCLCB_CLDJ22,XLXSBJDCLCB_CLDJ23,XLXSBJDCLCB_CLDJ24,XLXSBJDCLCB_CLDJ25,XLXSBJDCLCB_CLDJ26,XLXSBJDCLCB_CLDJ27,XLXSBJDCLCB_CLDJ28,XLXSBJDCLCB_CLDJ29,XLXSBJDCLCB_CLDJ30,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ31,XLXSBJDCLCB_CLDJ32,XLXSBJDCLCB_CLDJ33,XLXSBJDCLCB_CLDJ34,XLXSBJDCLCB_CLDJ35,XLXSBJDCLCB_CLDJ36,XLXSBJDCLCB_CLDJ37,XLXSBJDCLCB_CLDJ38,XLXSBJDCLCB_CLDJ39,XLXSBJDCLCB_CLDJ40,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ41,XLXSBJDCLCB_CLDJ42,XLXSBJDCLCB_CLDJ43,XLXSBJDCLCB_CLDJ44,XLXSBJDCLCB_CLDJ45,XLXSBJDCLCB_CLDJ46,XLXSBJDCLCB_CLDJ47,XLXSBJDCLCB_CLDJ48,XLXSBJDCLCB_CLDJ49,XLXSBJDCLCB_CLDJ50,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ51,XLXSBJDCLCB_CLDJ52,XLXSBJDCLCB_CLDJ53,XLXSBJDCLCB_CLDJ54,XLXSBJDCLCB_CLDJ55,XLXSBJDCLCB_CLDJ56,XLXSBJDCLCB_CLDJ57,XLXSBJDCLCB_CLDJ58,XLXSBJDCLCB_CLDJ59,XLXSBJDCLCB_CLDJ60,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ61,XLXSBJDCLCB_CLDJ62,XLXSBJDCLCB_CLDJ63,XLXSBJDCLCB_CLDJ64,XLXSBJDCLCB_CLDJ65,XLXSBJDCLCB_CLDJ66,XLXSBJDCLCB_CLDJ67,XLXSBJDCLCB_CLDJ68,XLXSBJDCLCB_CLDJ69,XLXSBJDCLCB_CLDJ70,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ71,XLXSBJDCLCB_CLDJ72,XLXSBJDCLCB_CLDJ73,XLXSBJDCLCB_CLDJ74,XLXSBJDCLCB_CLDJ75,XLXSBJDCLCB_CLDJ76,XLXSBJDCLCB_CLDJ77,XLXSBJDCLCB_CLDJ78,XLXSBJDCLCB_CLDJ79,XLXSBJDCLCB_CLDJ80,");
                        SQL.Add("        XLXSBJDCLCB_CLID01,XLXSBJDCLCB_CLID02,XLXSBJDCLCB_CLID03,XLXSBJDCLCB_CLID04,XLXSBJDCLCB_CLID05,XLXSBJDCLCB_CLID06,XLXSBJDCLCB_CLID07,XLXSBJDCLCB_CLID08,XLXSBJDCLCB_CLID09,XLXSBJDCLCB_CLID10,");
                        SQL.Add("        XLXSBJDCLCB_CLID11,XLXSBJDCLCB_CLID12,XLXSBJDCLCB_CLID13,XLXSBJDCLCB_CLID14,XLXSBJDCLCB_CLID15,XLXSBJDCLCB_CLID16,XLXSBJDCLCB_CLID17,XLXSBJDCLCB_CLID18,XLXSBJDCLCB_CLID19,XLXSBJDCLCB_CLID20,");
                        SQL.Add("        XLXSBJDCLCB_CLID21,XLXSBJDCLCB_CLID22,XLXSBJDCLCB_CLID23,XLXSBJDCLCB_CLID24,XLXSBJDCLCB_CLID25,XLXSBJDCLCB_CLID26,XLXSBJDCLCB_CLID27,XLXSBJDCLCB_CLID28,XLXSBJDCLCB_CLID29,XLXSBJDCLCB_CLID30,");
                        SQL.Add("        XLXSBJDCLCB_CLID31,XLXSBJDCLCB_CLID32,XLXSBJDCLCB_CLID33,XLXSBJDCLCB_CLID34,XLXSBJDCLCB_CLID35,XLXSBJDCLCB_CLID36,XLXSBJDCLCB_CLID37,XLXSBJDCLCB_CLID38,XLXSBJDCLCB_CLID39,XLXSBJDCLCB_CLID40,");
                        SQL.Add("        XLXSBJDCLCB_CLID41,XLXSBJDCLCB_CLID42,XLXSBJDCLCB_CLID43,XLXSBJDCLCB_CLID44,XLXSBJDCLCB_CLID45,XLXSBJDCLCB_CLID46,XLXSBJDCLCB_CLID47,XLXSBJDCLCB_CLID48,XLXSBJDCLCB_CLID49,XLXSBJDCLCB_CLID50,");
                        SQL.Add("        XLXSBJDCLCB_CLID51,XLXSBJDCLCB_CLID52,XLXSBJDCLCB_CLID53,XLXSBJDCLCB_CLID54,XLXSBJDCLCB_CLID55,XLXSBJDCLCB_CLID56,XLXSBJDCLCB_CLID57,XLXSBJDCLCB_CLID58,XLXSBJDCLCB_CLID59,XLXSBJDCLCB_CLID60,");
                        SQL.Add("        XLXSBJDCLCB_CLID61,XLXSBJDCLCB_CLID62,XLXSBJDCLCB_CLID63,XLXSBJDCLCB_CLID64,XLXSBJDCLCB_CLID65,XLXSBJDCLCB_CLID66,XLXSBJDCLCB_CLID67,XLXSBJDCLCB_CLID68,XLXSBJDCLCB_CLID69,XLXSBJDCLCB_CLID70,");
                        SQL.Add("        XLXSBJDCLCB_CLID71,XLXSBJDCLCB_CLID72,XLXSBJDCLCB_CLID73,XLXSBJDCLCB_CLID74,XLXSBJDCLCB_CLID75,XLXSBJDCLCB_CLID76,XLXSBJDCLCB_CLID77,XLXSBJDCLCB_CLID78,XLXSBJDCLCB_CLID79,XLXSBJDCLCB_CLID80,");
                        SQL.Add("        XLXSBJDCLCB_HSJGBBJ,XLXSBJDCLCB_WSJGBBJ,XLXSBJDCLCB_HSJGBJJ,XLXSBJDCLCB_WSJGBJJ,XLXSBJDCLCB_BZ,XLXSBJDCLCB_JGBBJGXSJ,XLXSBJDCLCB_WHR,XLXSBJDCLCB_WHRID,XLXSBJDCLCB_WHSJ");
                        SQL.Add("   ) ");
                        // The SELECT starts with :pBJDID and keeps XLXSBJDCLCB_XH unchanged, then
                        // lists the numbered columns in the same block order as the INSERT: CLSL,
                        // then CLDJ, then CLID.
                        SQL.Add("   select :pBJDID,XLXSBJDCLCB_XH,XLXSBJDCLCB_BJCP,XLXSBJDCLCB_JLDW,XLXSBJDCLCB_BJSL, ");
                        SQL.Add("        XLXSBJDCLCB_XLXHID,XLXSBJDCLCB_XLGGID,XLXSBJDCLCB_XLBZID,XLXSBJDCLCB_DYDJID,XLXSBJDCLCB_XLYSID,");
                        SQL.Add("        XLXSBJDCLCB_CLSL01,XLXSBJDCLCB_CLSL02,XLXSBJDCLCB_CLSL03,XLXSBJDCLCB_CLSL04,XLXSBJDCLCB_CLSL05,XLXSBJDCLCB_CLSL06,XLXSBJDCLCB_CLSL07,XLXSBJDCLCB_CLSL08,XLXSBJDCLCB_CLSL09,XLXSBJDCLCB_CLSL10,");
                        SQL.Add("        XLXSBJDCLCB_CLSL11,XLXSBJDCLCB_CLSL12,XLXSBJDCLCB_CLSL13,XLXSBJDCLCB_CLSL14,XLXSBJDCLCB_CLSL15,XLXSBJDCLCB_CLSL16,XLXSBJDCLCB_CLSL17,XLXSBJDCLCB_CLSL18,XLXSBJDCLCB_CLSL19,XLXSBJDCLCB_CLSL20,");
                        SQL.Add("        XLXSBJDCLCB_CLSL21,XLXSBJDCLCB_CLSL22,XLXSBJDCLCB_CLSL23,XLXSBJDCLCB_CLSL24,XLXSBJDCLCB_CLSL25,XLXSBJDCLCB_CLSL26,XLXSBJDCLCB_CLSL27,XLXSBJDCLCB_CLSL28,XLXSBJDCLCB_CLSL29,XLXSBJDCLCB_CLSL30,");
                        SQL.Add("        XLXSBJDCLCB_CLSL31,XLXSBJDCLCB_CLSL32,XLXSBJDCLCB_CLSL33,XLXSBJDCLCB_CLSL34,XLXSBJDCLCB_CLSL35,XLXSBJDCLCB_CLSL36,XLXSBJDCLCB_CLSL37,XLXSBJDCLCB_CLSL38,XLXSBJDCLCB_CLSL39,XLXSBJDCLCB_CLSL40,");
                        SQL.Add("        XLXSBJDCLCB_CLSL41,XLXSBJDCLCB_CLSL42,XLXSBJDCLCB_CLSL43,XLXSBJDCLCB_CLSL44,XLXSBJDCLCB_CLSL45,XLXSBJDCLCB_CLSL46,XLXSBJDCLCB_CLSL47,XLXSBJDCLCB_CLSL48,XLXSBJDCLCB_CLSL49,XLXSBJDCLCB_CLSL50,");
                        SQL.Add("        XLXSBJDCLCB_CLSL51,XLXSBJDCLCB_CLSL52,XLXSBJDCLCB_CLSL53,XLXSBJDCLCB_CLSL54,XLXSBJDCLCB_CLSL55,XLXSBJDCLCB_CLSL56,XLXSBJDCLCB_CLSL57,XLXSBJDCLCB_CLSL58,XLXSBJDCLCB_CLSL59,XLXSBJDCLCB_CLSL60,");
                        SQL.Add("        XLXSBJDCLCB_CLSL61,XLXSBJDCLCB_CLSL62,XLXSBJDCLCB_CLSL63,XLXSBJDCLCB_CLSL64,XLXSBJDCLCB_CLSL65,XLXSBJDCLCB_CLSL66,XLXSBJDCLCB_CLSL67,XLXSBJDCLCB_CLSL68,XLXSBJDCLCB_CLSL69,XLXSBJDCLCB_CLSL70,");
                        SQL.Add("        XLXSBJDCLCB_CLSL71,XLXSBJDCLCB_CLSL72,XLXSBJDCLCB_CLSL73,XLXSBJDCLCB_CLSL74,XLXSBJDCLCB_CLSL75,XLXSBJDCLCB_CLSL76,XLXSBJDCLCB_CLSL77,XLXSBJDCLCB_CLSL78,XLXSBJDCLCB_CLSL79,XLXSBJDCLCB_CLSL80,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ01,XLXSBJDCLCB_CLDJ02,XLXSBJDCLCB_CLDJ03,XLXSBJDCLCB_CLDJ04,XLXSBJDCLCB_CLDJ05,XLXSBJDCLCB_CLDJ06,XLXSBJDCLCB_CLDJ07,XLXSBJDCLCB_CLDJ08,XLXSBJDCLCB_CLDJ09,XLXSBJDCLCB_CLDJ10,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ11,XLXSBJDCLCB_CLDJ12,XLXSBJDCLCB_CLDJ13,XLXSBJDCLCB_CLDJ14,XLXSBJDCLCB_CLDJ15,XLXSBJDCLCB_CLDJ16,XLXSBJDCLCB_CLDJ17,XLXSBJDCLCB_CLDJ18,XLXSBJDCLCB_CLDJ19,XLXSBJDCLCB_CLDJ20,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ21,XLXSBJDCLCB_CLDJ22,XLXSBJDCLCB_CLDJ23,XLXSBJDCLCB_CLDJ24,XLXSBJDCLCB_CLDJ25,XLXSBJDCLCB_CLDJ26,XLXSBJDCLCB_CLDJ27,XLXSBJDCLCB_CLDJ28,XLXSBJDCLCB_CLDJ29,XLXSBJDCLCB_CLDJ30,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ31,XLXSBJDCLCB_CLDJ32,XLXSBJDCLCB_CLDJ33,XLXSBJDCLCB_CLDJ34,XLXSBJDCLCB_CLDJ35,XLXSBJDCLCB_CLDJ36,XLXSBJDCLCB_CLDJ37,XLXSBJDCLCB_CLDJ38,XLXSBJDCLCB_CLDJ39,XLXSBJDCLCB_CLDJ40,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ41,XLXSBJDCLCB_CLDJ42,XLXSBJDCLCB_CLDJ43,XLXSBJDCLCB_CLDJ44,XLXSBJDCLCB_CLDJ45,XLXSBJDCLCB_CLDJ46,XLXSBJDCLCB_CLDJ47,XLXSBJDCLCB_CLDJ48,XLXSBJDCLCB_CLDJ49,XLXSBJDCLCB_CLDJ50,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ51,XLXSBJDCLCB_CLDJ52,XLXSBJDCLCB_CLDJ53,XLXSBJDCLCB_CLDJ54,XLXSBJDCLCB_CLDJ55,XLXSBJDCLCB_CLDJ56,XLXSBJDCLCB_CLDJ57,XLXSBJDCLCB_CLDJ58,XLXSBJDCLCB_CLDJ59,XLXSBJDCLCB_CLDJ60,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ61,XLXSBJDCLCB_CLDJ62,XLXSBJDCLCB_CLDJ63,XLXSBJDCLCB_CLDJ64,XLXSBJDCLCB_CLDJ65,XLXSBJDCLCB_CLDJ66,XLXSBJDCLCB_CLDJ67,XLXSBJDCLCB_CLDJ68,XLXSBJDCLCB_CLDJ69,XLXSBJDCLCB_CLDJ70,");
                        SQL.Add("        XLXSBJDCLCB_CLDJ71,XLXSBJDCLCB_CLDJ72,XLXSBJDCLCB_CLDJ73,XLXSBJDCLCB_CLDJ74,XLXSBJDCLCB_CLDJ75,XLXSBJDCLCB_CLDJ76,XLXSBJDCLCB_CLDJ77,XLXSBJDCLCB_CLDJ78,XLXSBJDCLCB_CLDJ79,XLXSBJDCLCB_CLDJ80,");
                        SQL.Add("        XLXSBJDCLCB_CLID01,XLXSBJDCLCB_CLID02,XLXSBJDCLCB_CLID03,XLXSBJDCLCB_CLID04,XLXSBJDCLCB_CLID05,XLXSBJDCLCB_CLID06,XLXSBJDCLCB_CLID07,XLXSBJDCLCB_CLID08,XLXSBJDCLCB_CLID09,XLXSBJDCLCB_CLID10,");
                        SQL.Add("        XLXSBJDCLCB_CLID11,XLXSBJDCLCB_CLID12,XLXSBJDCLCB_CLID13,XLXSBJDCLCB_CLID14,XLXSBJDCLCB_CLID15,XLXSBJDCLCB_CLID16,XLXSBJDCLCB_CLID17,XLXSBJDCLCB_CLID18,XLXSBJDCLCB_CLID19,XLXSBJDCLCB_CLID20,");
                        SQL.Add("        XLXSBJDCLCB_CLID21,XLXSBJDCLCB_CLID22,XLXSBJDCLCB_CLID23,XLXSBJDCLCB_CLID24,XLXSBJDCLCB_CLID25,XLXSBJDCLCB_CLID26,XLXSBJDCLCB_CLID27,XLXSBJDCLCB_CLID28,XLXSBJDCLCB_CLID29,XLXSBJDCLCB_CLID30,");
                        SQL.Add("        XLXSBJDCLCB_CLID31,XLXSBJDCLCB_CLID32,XLXSBJDCLCB_CLID33,XLXSBJDCLCB_CLID34,XLXSBJDCLCB_CLID35,XLXSBJDCLCB_CLID36,XLXSBJDCLCB_CLID37,XLXSBJDCLCB_CLID38,XLXSBJDCLCB_CLID39,XLXSBJDCLCB_CLID40,");
                        SQL.Add("        XLXSBJDCLCB_CLID41,XLXSBJDCLCB_CLID42,XLXSBJDCLCB_CLID43,XLXSBJDCLCB_CLID44,XLXSBJDCLCB_CLID45,XLXSBJDCLCB_CLID46,XLXSBJDCLCB_CLID47,XLXSBJDCLCB_CLID48,XLXSBJDCLCB_CLID49,XLXSBJDCLCB_CLID50,");
                        SQL.Add("        XLXSBJDCLCB_CLID51,XLXSBJDCLCB_CLID52,XLXSBJDCLCB_CLID53,XLXSBJDCLCB_CLID54,XLXSBJDCLCB_CLID55,XLXSBJDCLCB_CLID56,XLXSBJDCLCB_CLID57,XLXSBJDCLCB_CLID58,XLXSBJDCLCB_CLID59,XLXSBJDCLCB_CLID60,");
                        SQL.Add("        XLXSBJDCLCB_CLID61,XLXSBJDCLCB_CLID62,XLXSBJDCLCB_CLID63,XLXSBJDCLCB_CLID64,XLXSBJDCLCB_CLID65,XLXSBJDCLCB_CLID66,XLXSBJDCLCB_CLID67,XLXSBJDCLCB_CLID68,XLXSBJDCLCB_CLID69,XLXSBJDCLCB_CLID70,");
                        SQL.Add("        XLXSBJDCLCB_CLID71,XLXSBJDCLCB_CLID72,XLXSBJDCLCB_CLID73,XLXSBJDCLCB_CLID74,XLXSBJDCLCB_CLID75,XLXSBJDCLCB_CLID76,XLXSBJDCLCB_CLID77,XLXSBJDCLCB_CLID78,XLXSBJDCLCB_CLID79,XLXSBJDCLCB_CLID80,");
                        // The target ends with WHR, WHRID, WHSJ and the SELECT ends with :pWHR,
                        // :pWHRID, :pWHSJ in the same order. Swapping one list without the other
                        // would put the user id into the name column.
                        SQL.Add("        XLXSBJDCLCB_HSJGBBJ,XLXSBJDCLCB_WSJGBBJ,XLXSBJDCLCB_HSJGBJJ,XLXSBJDCLCB_WSJGBJJ,XLXSBJDCLCB_BZ,XLXSBJDCLCB_JGBBJGXSJ,:pWHR,:pWHRID,:pWHSJ ");
                        SQL.Add("   from XLXSBJDCLCB");
                        SQL.Add("  where XLXSBJDCLCB_BJDID=:pOLDBJDID");
                        SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                        SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                        SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                        SQL.ParamByName("pWHR").Value = CurSession.UserName;
                        SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(SQL);

                        //产品良率表
                        if (bidCategory.InvestProfitRatio.Equals("Y"))
                        {
                            // BJDCLYLBL rows are copied only when bidCategory.InvestProfitRatio is
                            // exactly "Y". For any other value, the new quote gets none of the old
                            // quote's rows from this table.
                            SQL.Clear();
                            SQL.Add(" insert into BJDCLYLBL( ");
                            SQL.Add("        BJDCLYLBL_BJDID,BJDCLYLBL_XH,BJDCLYLBL_BBID,BJDCLYLBL_XLXHID,BJDCLYLBL_XLGGID, ");
                            SQL.Add("        BJDCLYLBL_XLBZID,BJDCLYLBL_DYDJID,BJDCLYLBL_XLYSID,BJDCLYLBL_YLBL01,");
                            SQL.Add("        BJDCLYLBL_YLBL02,BJDCLYLBL_YLBL03,BJDCLYLBL_YLBL04,BJDCLYLBL_YLBL05,BJDCLYLBL_YLBL06,BJDCLYLBL_YLBL07,BJDCLYLBL_YLBL08,BJDCLYLBL_YLBL09,BJDCLYLBL_YLBL10,BJDCLYLBL_YLBL11,");
                            SQL.Add("        BJDCLYLBL_YLBL12,BJDCLYLBL_YLBL13,BJDCLYLBL_YLBL14,BJDCLYLBL_YLBL15,BJDCLYLBL_YLBL16,BJDCLYLBL_YLBL17,BJDCLYLBL_YLBL18,BJDCLYLBL_YLBL19,BJDCLYLBL_YLBL20,BJDCLYLBL_YLBL21,");
                            SQL.Add("        BJDCLYLBL_YLBL22,BJDCLYLBL_YLBL23,BJDCLYLBL_YLBL24,BJDCLYLBL_YLBL25,BJDCLYLBL_YLBL26,BJDCLYLBL_YLBL27,BJDCLYLBL_YLBL28,BJDCLYLBL_YLBL29,BJDCLYLBL_YLBL30,BJDCLYLBL_YLBL31,");
                            SQL.Add("        BJDCLYLBL_YLBL32,BJDCLYLBL_YLBL33,BJDCLYLBL_YLBL34,BJDCLYLBL_YLBL35,BJDCLYLBL_YLBL36,BJDCLYLBL_YLBL37,BJDCLYLBL_YLBL38,BJDCLYLBL_YLBL39,BJDCLYLBL_YLBL40,BJDCLYLBL_YLBL41,");
                            SQL.Add("        BJDCLYLBL_YLBL42,BJDCLYLBL_YLBL43,BJDCLYLBL_YLBL44,BJDCLYLBL_YLBL45,BJDCLYLBL_YLBL46,BJDCLYLBL_YLBL47,BJDCLYLBL_YLBL48,BJDCLYLBL_YLBL49,BJDCLYLBL_YLBL50,BJDCLYLBL_YLBL51,");
                            SQL.Add("        BJDCLYLBL_YLBL52,BJDCLYLBL_YLBL53,BJDCLYLBL_YLBL54,BJDCLYLBL_YLBL55,BJDCLYLBL_YLBL56,BJDCLYLBL_YLBL57,BJDCLYLBL_YLBL58,BJDCLYLBL_YLBL59,BJDCLYLBL_YLBL60,BJDCLYLBL_YLBL61,");
                            SQL.Add("        BJDCLYLBL_YLBL62,BJDCLYLBL_YLBL63,BJDCLYLBL_YLBL64,BJDCLYLBL_YLBL65,BJDCLYLBL_YLBL66,BJDCLYLBL_YLBL67,BJDCLYLBL_YLBL68,BJDCLYLBL_YLBL69,BJDCLYLBL_YLBL70,BJDCLYLBL_YLBL71,");
                            SQL.Add("        BJDCLYLBL_YLBL72,BJDCLYLBL_YLBL73,BJDCLYLBL_YLBL74,BJDCLYLBL_YLBL75,BJDCLYLBL_YLBL76,BJDCLYLBL_YLBL77,BJDCLYLBL_YLBL78,BJDCLYLBL_YLBL79,BJDCLYLBL_YLBL80");
                            SQL.Add("   ) ");
                            // BBID and the eighty YLBL values are copied as they stand. This
                            // table's column list has no maintainer stamp, so the rows keep no
                            // record of who copied them.
                            SQL.Add("   select :pBJDID,BJDCLYLBL_XH,BJDCLYLBL_BBID,BJDCLYLBL_XLXHID,BJDCLYLBL_XLGGID, ");
                            SQL.Add("        BJDCLYLBL_XLBZID,BJDCLYLBL_DYDJID,BJDCLYLBL_XLYSID,BJDCLYLBL_YLBL01,");
                            SQL.Add("        BJDCLYLBL_YLBL02,BJDCLYLBL_YLBL03,BJDCLYLBL_YLBL04,BJDCLYLBL_YLBL05,BJDCLYLBL_YLBL06,BJDCLYLBL_YLBL07,BJDCLYLBL_YLBL08,BJDCLYLBL_YLBL09,BJDCLYLBL_YLBL10,BJDCLYLBL_YLBL11,");
                            SQL.Add("        BJDCLYLBL_YLBL12,BJDCLYLBL_YLBL13,BJDCLYLBL_YLBL14,BJDCLYLBL_YLBL15,BJDCLYLBL_YLBL16,BJDCLYLBL_YLBL17,BJDCLYLBL_YLBL18,BJDCLYLBL_YLBL19,BJDCLYLBL_YLBL20,BJDCLYLBL_YLBL21,");
                            SQL.Add("        BJDCLYLBL_YLBL22,BJDCLYLBL_YLBL23,BJDCLYLBL_YLBL24,BJDCLYLBL_YLBL25,BJDCLYLBL_YLBL26,BJDCLYLBL_YLBL27,BJDCLYLBL_YLBL28,BJDCLYLBL_YLBL29,BJDCLYLBL_YLBL30,BJDCLYLBL_YLBL31,");
                            SQL.Add("        BJDCLYLBL_YLBL32,BJDCLYLBL_YLBL33,BJDCLYLBL_YLBL34,BJDCLYLBL_YLBL35,BJDCLYLBL_YLBL36,BJDCLYLBL_YLBL37,BJDCLYLBL_YLBL38,BJDCLYLBL_YLBL39,BJDCLYLBL_YLBL40,BJDCLYLBL_YLBL41,");
                            SQL.Add("        BJDCLYLBL_YLBL42,BJDCLYLBL_YLBL43,BJDCLYLBL_YLBL44,BJDCLYLBL_YLBL45,BJDCLYLBL_YLBL46,BJDCLYLBL_YLBL47,BJDCLYLBL_YLBL48,BJDCLYLBL_YLBL49,BJDCLYLBL_YLBL50,BJDCLYLBL_YLBL51,");
                            SQL.Add("        BJDCLYLBL_YLBL52,BJDCLYLBL_YLBL53,BJDCLYLBL_YLBL54,BJDCLYLBL_YLBL55,BJDCLYLBL_YLBL56,BJDCLYLBL_YLBL57,BJDCLYLBL_YLBL58,BJDCLYLBL_YLBL59,BJDCLYLBL_YLBL60,BJDCLYLBL_YLBL61,");
                            SQL.Add("        BJDCLYLBL_YLBL62,BJDCLYLBL_YLBL63,BJDCLYLBL_YLBL64,BJDCLYLBL_YLBL65,BJDCLYLBL_YLBL66,BJDCLYLBL_YLBL67,BJDCLYLBL_YLBL68,BJDCLYLBL_YLBL69,BJDCLYLBL_YLBL70,BJDCLYLBL_YLBL71,");
                            SQL.Add("        BJDCLYLBL_YLBL72,BJDCLYLBL_YLBL73,BJDCLYLBL_YLBL74,BJDCLYLBL_YLBL75,BJDCLYLBL_YLBL76,BJDCLYLBL_YLBL77,BJDCLYLBL_YLBL78,BJDCLYLBL_YLBL79,BJDCLYLBL_YLBL80");
                            SQL.Add("   from BJDCLYLBL");
                            SQL.Add("  where BJDCLYLBL_BJDID=:pOLDBJDID");
                            SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                            SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                            dberp.ExecSQL(SQL);
                        }

                        //基本报价单工艺简单
                        SQL.Clear();
                        // Copies the XLXSBJDGYJD rows, including their ZXGXBZ flag, with the
                        // current user and time as maintainer.
                        SQL.Add("insert into XLXSBJDGYJD(XLXSBJDGYJD_BJDID,XLXSBJDGYJD_BJDXH,XLXSBJDGYJD_XLXHID,XLXSBJDGYJD_XLGGID,XLXSBJDGYJD_XLBZID,XLXSBJDGYJD_DYDJID,");
                        SQL.Add("                                        XLXSBJDGYJD_CKXLXHID,XLXSBJDGYJD_CKXLGGID,XLXSBJDGYJD_CKXLBZID,XLXSBJDGYJD_CKDYDJID,XLXSBJDGYJD_ZXGXBZ,XLXSBJDGYJD_JDGS,");
                        SQL.Add("                                        XLXSBJDGYJD_JDZ,XLXSBJDGYJD_BZ,XLXSBJDGYJD_WHR,XLXSBJDGYJD_WHRID,XLXSBJDGYJD_WHSJ)");
                        SQL.Add("                                      select :pBJDID,XLXSBJDGYJD_BJDXH,XLXSBJDGYJD_XLXHID,XLXSBJDGYJD_XLGGID,XLXSBJDGYJD_XLBZID,XLXSBJDGYJD_DYDJID,");
                        SQL.Add("                                                                XLXSBJDGYJD_CKXLXHID,XLXSBJDGYJD_CKXLGGID,XLXSBJDGYJD_CKXLBZID,XLXSBJDGYJD_CKDYDJID,XLXSBJDGYJD_ZXGXBZ,XLXSBJDGYJD_JDGS,");
                        // The stamp order here is WHR, WHRID, WHSJ, matching the target list
                        // above.
                        SQL.Add("                                                                XLXSBJDGYJD_JDZ,XLXSBJDGYJD_BZ,:pWHR,:pWHRID,:pWHSJ");
                        SQL.Add("                                                                from XLXSBJDGYJD");
                        SQL.Add("                                                                where XLXSBJDGYJD_BJDID=:pOLDBJDID    ");
                        SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                        SQL.ParamByName("pWHR").Value = CurSession.UserName;
                        SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                        SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                        SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                        dberp.ExecSQL(SQL);

                        SQL.Clear();
                        // This update runs after the copy and targets the old quote: its GYJD rows
                        // flagged ZXGXBZ 'Y' are set to 'N'. Because the copy ran first, the new
                        // quote keeps the 'Y' values; reversing the two statements would copy 'N'
                        // instead.
                        SQL.Add("update XLXSBJDGYJD set XLXSBJDGYJD_ZXGXBZ='N' where XLXSBJDGYJD_BJDID=:pOLDBJDID and XLXSBJDGYJD_ZXGXBZ='Y' ");
                        SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                        dberp.ExecSQL(SQL);

                        // Set to true by the YZZ0 branches below and by any budget update. It is
                        // read at the end to choose between CalcAfterBJDYZZChange and
                        // UpdateXLXSBJD.
                        bool bHasChanged = false;

                        //基本报价单印章组明细
                        string sYZZList = "";
                        // A null or empty AuxChangeRule leaves sYZZList empty, which sends control
                        // to the else branch below.
                        if (!string.IsNullOrEmpty(pzxx.AuxChangeRule)) sYZZList = pzxx.AuxChangeRule;
                        // This branch needs AuxChangeRule set and bWQFZ false. Otherwise the else
                        // branch decides by whether the selected category differs from the old
                        // one.
                        if (sYZZList.Equals("") == false && bWQFZ == false)
                        {
                            //先复制印章组
                            string[] sBJYZZList = ((TextBox)BjdFactorBox).Text.Trim().Split(',');                            
                            // The YZZ0 column list comes from BjdFactorBox, split on commas. Only
                            // the columns named there are copied; other YZZ0 columns are left out
                            // of the insert altogether.
                            SQL.Clear();
                            SQL.Add("insert into XLXSBJDYZZ0(XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH");
                            for (int i = 0; i < sBJYZZList.Length; i++)
                            {
                                // An entry is skipped when it ends with "()" after Trim, or when
                                // the text before its first '|' is not all digits once every "BJ"
                                // is removed. For example, "BJ05|x" gives "05" and the column
                                // XLXSBJDYZZ0_YZZ05, while "BJ05()" and "X|y" are skipped. An
                                // empty box splits into one empty entry, which fails the regex,
                                // leaving only BJDID and XH.
                                if (sBJYZZList[i].Trim().EndsWith("()") || !Regex.IsMatch(sBJYZZList[i].Split('|')[0].Replace("BJ", ""), @"^\d+$"))
                                {
                                    continue;
                                }
                                // The digits are used exactly as written, so the column name comes
                                // straight from the box text with no padding added.
                                SQL.Add(string.Format(",XLXSBJDYZZ0_YZZ{0}", sBJYZZList[i].Split('|')[0].Replace("BJ", "")));
                            }
                            SQL.Add(" ) ");
                            SQL.Add("select :pBJDID,XLXSBJDYZZ0_XH");
                            // The SELECT list repeats the same filter over the same array, so
                            // source and target columns line up one to one; the two loops must be
                            // changed together. The regex sees the untrimmed text, so an entry
                            // with a space around its number, such as " BJ05|x", is skipped by
                            // both loops alike.
                            for (int i = 0; i < sBJYZZList.Length; i++)
                            {
                                if (sBJYZZList[i].Trim().EndsWith("()") || !Regex.IsMatch(sBJYZZList[i].Split('|')[0].Replace("BJ", ""), @"^\d+$"))
                                {
                                    continue;
                                }
                                SQL.Add(string.Format(",XLXSBJDYZZ0_YZZ{0}", sBJYZZList[i].Split('|')[0].Replace("BJ", "")));
                            }
                            SQL.Add("  from XLXSBJDYZZ0");
                            SQL.Add(" where XLXSBJDYZZ0_BJDID=:pOLDBJDID");
                            SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                            SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                            dberp.ExecSQL(SQL);

                            #region "重新刷印章"
                            // Fills pDicTJYZList through XLBJDUtils.GetDicTJYZList for the
                            // selected category. The dictionary is then handed to
                            // AddQuoteItemRecord.
                            Dictionary<string, string> pDicTJYZList = new Dictionary<string, string>();
                            XLBJDUtils.GetDicTJYZList(dberp, SQL, CategoryCombo.SelectedValue.Trim(), ref pDicTJYZList);
                            if (sYZZList.Equals("Y"))
                            {
                                // When AuxChangeRule is exactly "Y", the "sTJYSList_" key is
                                // dropped before the dictionary is passed on. For any other
                                // non-empty rule, the key stays.
                                if (pDicTJYZList.ContainsKey("sTJYSList_")) pDicTJYZList.Remove("sTJYSList_");
                            }
                            // Called with the new id, the selected category, the BJU003 option and
                            // the dictionary. Any message comes back in sErrMsg by reference, and
                            // the copy continues afterwards.
                            XLBJDUtils.AddQuoteItemRecord(dberp, ((TextBox)txtBJDID).Text.Trim(), CategoryCombo.SelectedValue.Trim(),
                                GetOption(100860000, "BJU003"), pDicTJYZList, true, "", 0, ref sErrMsg);
                            #endregion
                            // In this branch, XLXSBJDMXFD and XLXSBJDMXZP are copied only when
                            // AuxChangeRule is exactly "Y" and ApprovalFactorIdBox is non-blank.
                            // Any other non-empty rule copies neither table.
                            if (sYZZList.Equals("Y"))
                            {
                                if (!((TextBox)ApprovalFactorIdBox).Text.Trim().Equals(""))
                                {
                                    //基本报价单明细附带分录
                                    SQL.Clear();
                                    // Copies XLXSBJDMXFD rows with BJDXH unchanged, so they stay
                                    // tied to the same detail row numbers copied above.
                                    SQL.Add(" insert into XLXSBJDMXFD ");
                                    SQL.Add(" (XLXSBJDMXFD_BJDID,XLXSBJDMXFD_BJDXH,XLXSBJDMXFD_XLFDYQ,XLXSBJDMXFD_XLWJ,XLXSBJDMXFD_PJZJE,XLXSBJDMXFD_PJZPZ,XLXSBJDMXFD_WHR,XLXSBJDMXFD_WHRID,XLXSBJDMXFD_WHSJ,XLXSBJDMXFD_PJPPQK)");
                                    SQL.Add(" select :pBJDID,XLXSBJDMXFD_BJDXH,XLXSBJDMXFD_XLFDYQ,XLXSBJDMXFD_XLWJ,XLXSBJDMXFD_PJZJE,XLXSBJDMXFD_PJZPZ,:pWHR,:pWHRID,:pWHSJ,XLXSBJDMXFD_PJPPQK ");
                                    SQL.Add(" from XLXSBJDMXFD");
                                    SQL.Add(" where XLXSBJDMXFD_BJDID=:pOLDBJDID");
                                    SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                    SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                    SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                    SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                    SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                    dberp.ExecSQL(SQL);

                                    //基本报价单明细增配件明细
                                    SQL.Clear();
                                    // Copies XLXSBJDMXZP rows with BJDXH and ZPXH unchanged, under
                                    // the new id and with a fresh maintainer stamp.
                                    SQL.Add(" insert into XLXSBJDMXZP ");
                                    SQL.Add(" (XLXSBJDMXZP_BJDID,XLXSBJDMXZP_BJDXH,XLXSBJDMXZP_ZPXH,XLXSBJDMXZP_DC,XLXSBJDMXZP_DS,XLXSBJDMXZP_PJCZ,XLXSBJDMXZP_PJWJ,XLXSBJDMXZP_PJNJ,");
                                    SQL.Add(" XLXSBJDMXZP_PJKD,XLXSBJDMXZP_PJJG,XLXSBJDMXZP_PJJE,XLXSBJDMXZP_PJPZ,XLXSBJDMXZP_PJZPZ,XLXSBJDMXZP_WHR,XLXSBJDMXZP_WHRID,XLXSBJDMXZP_WHSJ) ");
                                    SQL.Add(" select :pBJDID,XLXSBJDMXZP_BJDXH,XLXSBJDMXZP_ZPXH,XLXSBJDMXZP_DC,XLXSBJDMXZP_DS,XLXSBJDMXZP_PJCZ,XLXSBJDMXZP_PJWJ,XLXSBJDMXZP_PJNJ,");
                                    SQL.Add(" XLXSBJDMXZP_PJKD,XLXSBJDMXZP_PJJG,XLXSBJDMXZP_PJJE,XLXSBJDMXZP_PJPZ,XLXSBJDMXZP_PJZPZ,:pWHR,:pWHRID,:pWHSJ ");
                                    SQL.Add(" from XLXSBJDMXZP");
                                    SQL.Add(" where XLXSBJDMXZP_BJDID=:pOLDBJDID");
                                    SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                    SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                    SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                    SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                    SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                    dberp.ExecSQL(SQL);
                                }
                            }
                            // Taking this branch marks the copy as changed even when no FD or ZP
                            // rows were copied.
                            bHasChanged = true;
                        }
                        else
                        {
                            //基本报价单印章组
                            if (!CategoryCombo.SelectedValue.Trim().Equals(dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim()))
                            {
                                //先复制印章组
                                string[] sBJYZZList = ((TextBox)BjdFactorBox).Text.Trim().Split(',');
                                // Reached when AuxChangeRule is empty or bWQFZ is true, and the
                                // selected category differs from the old header's BJFLID. The YZZ0
                                // columns are again limited to those listed in BjdFactorBox, using
                                // the same filter.
                                SQL.Clear();
                                SQL.Add("insert into XLXSBJDYZZ0(XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH");
                                for (int i = 0; i < sBJYZZList.Length; i++)
                                {
                                    // This must match the filter in the SELECT loop below so the
                                    // two column lists stay aligned.
                                    if (sBJYZZList[i].Trim().EndsWith("()") || !Regex.IsMatch(sBJYZZList[i].Split('|')[0].Replace("BJ", ""), @"^\d+$"))
                                    {
                                        continue;
                                    }
                                    SQL.Add(string.Format(",XLXSBJDYZZ0_YZZ{0}", sBJYZZList[i].Split('|')[0].Replace("BJ", "")));
                                }
                                SQL.Add(" ) ");
                                SQL.Add("select :pBJDID,XLXSBJDYZZ0_XH");
                                for (int i = 0; i < sBJYZZList.Length; i++)
                                {
                                    if (sBJYZZList[i].Trim().EndsWith("()") || !Regex.IsMatch(sBJYZZList[i].Split('|')[0].Replace("BJ", ""), @"^\d+$"))
                                    {
                                        continue;
                                    }
                                    SQL.Add(string.Format(",XLXSBJDYZZ0_YZZ{0}", sBJYZZList[i].Split('|')[0].Replace("BJ", "")));
                                }
                                SQL.Add("  from XLXSBJDYZZ0");
                                SQL.Add(" where XLXSBJDYZZ0_BJDID=:pOLDBJDID");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                dberp.ExecSQL(SQL);

                                #region "刷印章"
                                Dictionary<string, string> pDicTJYZList = new Dictionary<string, string>();
                                // Unlike the branch above, the dictionary comes from
                                // GetDicTJYZList_NewYZ, which receives both the new category and
                                // the old header's category.
                                GetDicTJYZList_NewYZ(CategoryCombo.SelectedValue.Trim(), dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim(), ref pDicTJYZList);
                                XLBJDUtils.AddQuoteItemRecord(dberp, ((TextBox)txtBJDID).Text.Trim(), CategoryCombo.SelectedValue.Trim(),
                                    GetOption(100860000, "BJU003"), pDicTJYZList, true, "", 0, ref sErrMsg);
                                #endregion
                                // Here the FD and ZP copies depend only on ApprovalFactorIdBox
                                // being non-blank, not on AuxChangeRule.
                                if (!((TextBox)ApprovalFactorIdBox).Text.Trim().Equals(""))
                                {
                                    //基本报价单明细附带分录
                                    SQL.Clear();
                                    SQL.Add(" insert into XLXSBJDMXFD ");
                                    SQL.Add(" (XLXSBJDMXFD_BJDID,XLXSBJDMXFD_BJDXH,XLXSBJDMXFD_XLFDYQ,XLXSBJDMXFD_XLWJ,XLXSBJDMXFD_PJZJE,XLXSBJDMXFD_PJZPZ,XLXSBJDMXFD_WHR,XLXSBJDMXFD_WHRID,XLXSBJDMXFD_WHSJ,XLXSBJDMXFD_PJPPQK)");
                                    SQL.Add(" select :pBJDID,XLXSBJDMXFD_BJDXH,XLXSBJDMXFD_XLFDYQ,XLXSBJDMXFD_XLWJ,XLXSBJDMXFD_PJZJE,XLXSBJDMXFD_PJZPZ,:pWHR,:pWHRID,:pWHSJ,XLXSBJDMXFD_PJPPQK ");
                                    SQL.Add(" from XLXSBJDMXFD");
                                    SQL.Add(" where XLXSBJDMXFD_BJDID=:pOLDBJDID");
                                    SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                    SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                    SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                    SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                    SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                    dberp.ExecSQL(SQL);

                                    //基本报价单明细增配件明细
                                    SQL.Clear();
                                    SQL.Add(" insert into XLXSBJDMXZP ");
                                    SQL.Add(" (XLXSBJDMXZP_BJDID,XLXSBJDMXZP_BJDXH,XLXSBJDMXZP_ZPXH,XLXSBJDMXZP_DC,XLXSBJDMXZP_DS,XLXSBJDMXZP_PJCZ,XLXSBJDMXZP_PJWJ,XLXSBJDMXZP_PJNJ,");
                                    SQL.Add(" XLXSBJDMXZP_PJKD,XLXSBJDMXZP_PJJG,XLXSBJDMXZP_PJJE,XLXSBJDMXZP_PJPZ,XLXSBJDMXZP_PJZPZ,XLXSBJDMXZP_WHR,XLXSBJDMXZP_WHRID,XLXSBJDMXZP_WHSJ) ");
                                    SQL.Add(" select :pBJDID,XLXSBJDMXZP_BJDXH,XLXSBJDMXZP_ZPXH,XLXSBJDMXZP_DC,XLXSBJDMXZP_DS,XLXSBJDMXZP_PJCZ,XLXSBJDMXZP_PJWJ,XLXSBJDMXZP_PJNJ,");
                                    SQL.Add(" XLXSBJDMXZP_PJKD,XLXSBJDMXZP_PJJG,XLXSBJDMXZP_PJJE,XLXSBJDMXZP_PJPZ,XLXSBJDMXZP_PJZPZ,:pWHR,:pWHRID,:pWHSJ ");
                                    SQL.Add(" from XLXSBJDMXZP");
                                    SQL.Add(" where XLXSBJDMXZP_BJDID=:pOLDBJDID");
                                    SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                    SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                    SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                    SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                    SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                    dberp.ExecSQL(SQL);
                                }

                                bHasChanged = true;
                            }
                            else
                            {
                                //基本报价单印章组
                                SQL.Clear();
                                // The category is unchanged, so all twenty YZZ0 columns are copied
                                // through a fixed list, and AddQuoteItemRecord is not called.
                                SQL.Add("insert into XLXSBJDYZZ0(XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH,XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,");
                                SQL.Add("                        XLXSBJDYZZ0_YZZ05,XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
                                SQL.Add("                        XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,");
                                SQL.Add("                        XLXSBJDYZZ0_YZZ15,XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20) ");
                                SQL.Add("select :pBJDID,XLXSBJDYZZ0_XH,XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,");
                                SQL.Add("       XLXSBJDYZZ0_YZZ05,XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
                                SQL.Add("       XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,");
                                SQL.Add("       XLXSBJDYZZ0_YZZ15,XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 ");
                                SQL.Add("  from XLXSBJDYZZ0");
                                SQL.Add(" where XLXSBJDYZZ0_BJDID=:pOLDBJDID");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                dberp.ExecSQL(SQL);

                                //基本报价单明细附带分录
                                SQL.Clear();
                                // In this branch, FD rows are copied with no ApprovalFactorIdBox
                                // check.
                                SQL.Add(" insert into XLXSBJDMXFD ");
                                SQL.Add(" (XLXSBJDMXFD_BJDID,XLXSBJDMXFD_BJDXH,XLXSBJDMXFD_XLFDYQ,XLXSBJDMXFD_XLWJ,XLXSBJDMXFD_PJZJE,XLXSBJDMXFD_PJZPZ,XLXSBJDMXFD_WHR,XLXSBJDMXFD_WHRID,XLXSBJDMXFD_WHSJ,XLXSBJDMXFD_PJPPQK )");
                                SQL.Add(" select :pBJDID,XLXSBJDMXFD_BJDXH,XLXSBJDMXFD_XLFDYQ,XLXSBJDMXFD_XLWJ,XLXSBJDMXFD_PJZJE,XLXSBJDMXFD_PJZPZ,:pWHR,:pWHRID,:pWHSJ,XLXSBJDMXFD_PJPPQK ");
                                SQL.Add(" from XLXSBJDMXFD");
                                SQL.Add(" where XLXSBJDMXFD_BJDID=:pOLDBJDID");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                dberp.ExecSQL(SQL);

                                //基本报价单明细增配件明细
                                SQL.Clear();
                                // ZP rows are likewise copied unconditionally here, keeping BJDXH
                                // and ZPXH.
                                SQL.Add(" insert into XLXSBJDMXZP ");
                                SQL.Add(" (XLXSBJDMXZP_BJDID,XLXSBJDMXZP_BJDXH,XLXSBJDMXZP_ZPXH,XLXSBJDMXZP_DC,XLXSBJDMXZP_DS,XLXSBJDMXZP_PJCZ,XLXSBJDMXZP_PJWJ,XLXSBJDMXZP_PJNJ,");
                                SQL.Add(" XLXSBJDMXZP_PJKD,XLXSBJDMXZP_PJJG,XLXSBJDMXZP_PJJE,XLXSBJDMXZP_PJPZ,XLXSBJDMXZP_PJZPZ,XLXSBJDMXZP_WHR,XLXSBJDMXZP_WHRID,XLXSBJDMXZP_WHSJ) ");
                                SQL.Add(" select :pBJDID,XLXSBJDMXZP_BJDXH,XLXSBJDMXZP_ZPXH,XLXSBJDMXZP_DC,XLXSBJDMXZP_DS,XLXSBJDMXZP_PJCZ,XLXSBJDMXZP_PJWJ,XLXSBJDMXZP_PJNJ,");
                                SQL.Add(" XLXSBJDMXZP_PJKD,XLXSBJDMXZP_PJJG,XLXSBJDMXZP_PJJE,XLXSBJDMXZP_PJPZ,XLXSBJDMXZP_PJZPZ,:pWHR,:pWHRID,:pWHSJ ");
                                SQL.Add(" from XLXSBJDMXZP");
                                SQL.Add(" where XLXSBJDMXZP_BJDID=:pOLDBJDID");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
                                SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                dberp.ExecSQL(SQL);

                                bHasChanged = true;
                            }
                        }

                        // The three budget updates below are skipped entirely when bWQFZ is true.
                        if (!bWQFZ)
                        {
                            // txtTJYSList is tested for comma-wrapped markers, so the list needs a
                            // leading and a trailing comma. For example, ",1,8," matches ",1," and
                            // ",8," but not ",B,", and ",11," does not match ",1,". A list written
                            // "1,8", without outer commas, matches neither.
                            if (((TextBox)txtTJYSList).Text.Trim().Contains(",B,"))
                            {
                                // UpdateBudgetValuesByUnit runs only when the selected sales unit
                                // differs from the old header's SYDWID. With the same unit, the
                                // copied values are left alone.
                                if (!SalesUnitComboBox.SelectedValue.Trim().Equals(dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_SYDWID"].ToString().Trim()))
                                {
                                    BudgetItemValueUpdater.UpdateBudgetValuesByUnit(dberp, SQL, SalesUnitComboBox.SelectedValue.Trim(), CategoryCombo.SelectedValue.Trim(), ((TextBox)txtBJDID).Text.Trim());

                                    bHasChanged = true;
                                }
                            }

                            if (((TextBox)txtTJYSList).Text.Trim().Contains(",8,"))
                            {
                                // Same pattern for the payment term, compared with the old
                                // header's FKQXNR.
                                if (!PaymentTermCombo.SelectedValue.Trim().Equals(dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_FKQXNR"].ToString().Trim()))
                                {
                                    BudgetItemValueUpdater.UpdateBudgetValuesByPaymentPeriod(dberp, SQL, PaymentTermCombo.SelectedValue.Trim(), CategoryCombo.SelectedValue.Trim(), ((TextBox)txtBJDID).Text.Trim());

                                    bHasChanged = true;
                                }
                            }

                            if (((TextBox)txtTJYSList).Text.Trim().Contains(",1,"))
                            {
                                // Same pattern for the bill type, compared with the old header's
                                // PJLX.
                                if (!BillTypeComboBox.SelectedValue.Trim().Equals(dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_PJLX"].ToString().Trim()))
                                {
                                    BudgetItemValueUpdater.UpdateBudgetValuesByEvaluationType(dberp, SQL, BillTypeComboBox.SelectedValue.Trim(), CategoryCombo.SelectedValue.Trim(), ((TextBox)txtBJDID).Text.Trim());

                                    bHasChanged = true;
                                }
                            }
                        }


                        // Set to true in three cases below, each of which leads to
                        // CalcAfterBJDHQChange. With bWQFZ true it stays false.
                        bool bCPBJHQNotChanged = false;
                        // Stays empty unless txtRefOldJGBBJ is "Y" and the current user is the old
                        // header's SQRGH. In that case it takes pzxx.StatOrgAuxRatioFlag and is
                        // passed to the calculation and to the flag update that follows it.
                        string sErrTZBZ = "";

                        if (!bWQFZ)
                        {
                            // First case: XLBJDUtils.IsJGEJGB is true for the selected
                            // institution, whether or not the institution changed.
                            if (XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()) == true)
                            {
                                bCPBJHQNotChanged = true;
                            }
                            else
                            {
                                // Second case: the selected institution differs from the old
                                // header's JGBID.
                                if (!InstitutionCombo.SelectedValue.Trim().Equals(dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_JGBID"].ToString().Trim()))
                                {
                                    bCPBJHQNotChanged = true;
                                }
                                else
                                {
                                    // Third case: the institution is unchanged but txtRefOldJGBBJ
                                    // is "Y".
                                    if (txtRefOldJGBBJ.Value.Trim().Equals("Y"))
                                    {
                                        bCPBJHQNotChanged = true;
                                        // Only when the trimmed SQRGH equals CurSession.UserId
                                        // does sErrTZBZ get a value. Otherwise the calculation
                                        // below runs with an empty sErrTZBZ.
                                        if (dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_SQRGH"].ToString().Trim().Equals(CurSession.UserId))
                                            sErrTZBZ = pzxx.StatOrgAuxRatioFlag;
                                    }
                                }
                            }
                        }

                        // Two outcomes follow. Here, a price recalculation of the new quote. In
                        // the else branch, copying the old price tables and then a follow-up step.
                        if (bCPBJHQNotChanged == true)
                        {
                            // Recalculates the new quote with CalcAction.Copy, the BJU002, BJU003
                            // and BJU018 options and sErrTZBZ. Its message goes to sErrMsg by
                            // reference.
                            XLBJDCalcUtils.CalcAfterBJDHQChange(dberp, SQL, ((TextBox)txtBJDID).Text.Trim(), 1,
                                GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"),
                                GetOption(100860000, "BJU018"), CurSession.UserId, CurSession.UserName, CalcAction.Copy, sErrTZBZ, ref sErrMsg);
                            // Runs after the calculation, so the 'C' written below is the value
                            // the matching detail rows end up with.
                            if (sErrTZBZ.Equals("") == false)
                            {
                                SQL.Clear();
                                SQL.Add(" update XLXSBJDMX set XLXSBJDMX_JGBBJTZ = 'C' where XLXSBJDMX_BJDID = :pBJDID ");
                                // "1<>1" is a false seed so that each optional condition can start
                                // with "or". For example, sErrTZBZ "12" marks rows whose JGBBJTZ
                                // or WGCPBZ is 'Y', and "2" marks only rows with WGCPBZ 'Y'. A
                                // value such as "3" adds no condition, so the clause stays false
                                // and no row is updated.
                                SQL.Add(" and (1<>1 ");
                                // isnull maps NULL to a space, so rows with no flag never match
                                // 'Y'.
                                if (sErrTZBZ.Contains("1"))
                                    SQL.Add(" or isnull(XLXSBJDMX_JGBBJTZ,' ') = 'Y' ");
                                if (sErrTZBZ.Contains("2"))
                                    SQL.Add(" or isnull(XLXSBJDMX_WGCPBZ,' ') =  'Y' ");
                                SQL.Add(" ) ");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                dberp.ExecSQL(SQL);
                            }
                            // The message uses the category's PriceBookQuoteCode and QuoteCode,
                            // falling back to fixed default labels when either is empty. A line
                            // break follows it.
                            ShowMessage(string.Format("复制完成，并已重新完成{0}、{1}报价计算！", bidCategory.PriceBookQuoteCode.Equals("") ? "表价" : bidCategory.PriceBookQuoteCode,
                                bidCategory.QuoteCode.Equals("") ? "报价" : bidCategory.QuoteCode) + "\r\n");
                        }
                        else
                        {
                            // Unless bWQFZ is true, the old quote's material and item price rows
                            // are merged into the new quote before the follow-up step.
                            if (!bWQFZ)
                            {
                                //外企复制不复制物料价格

                                //复制材料合取表
                                SQL.Clear();

                                // MERGE is used rather than INSERT. A XLXSBJDCLHQ row the new
                                // quote already has for the same BJCLID is updated with the old
                                // prices, and only missing BJCLIDs are inserted, so no second row
                                // appears for a key.
                                SQL.Add(" MERGE INTO XLXSBJDCLHQ tag ");
                                SQL.Add(" using ");
                                SQL.Add(" ( ");
                                SQL.Add(" select XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_HSJGF,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_JGBL1 ");
                                SQL.Add(" from XLXSBJDCLHQ ");
                                SQL.Add(" where XLXSBJDCLHQ_BJDID = :pOLDBJDID ");
                                SQL.Add(" ) sor ");
                                // Matching requires the new id on the target side, so the update
                                // can touch only the new quote's rows even though the target is
                                // the whole table.
                                SQL.Add(" on (tag.XLXSBJDCLHQ_BJCLID = sor.XLXSBJDCLHQ_BJCLID ");
                                SQL.Add("   AND sor.XLXSBJDCLHQ_BJDID = :pOLDBJDID ");
                                SQL.Add("   AND tag.XLXSBJDCLHQ_BJDID = :pBJDID ) ");
                                // On a match, the eight price fields and the maintainer stamp are
                                // overwritten; columns not listed keep the new quote's values.
                                SQL.Add(" when matched then update set tag.XLXSBJDCLHQ_HSJG = sor.XLXSBJDCLHQ_HSJG,tag.XLXSBJDCLHQ_HSJGF = sor.XLXSBJDCLHQ_HSJGF,");
                                SQL.Add("                              tag.XLXSBJDCLHQ_WSJGF = sor.XLXSBJDCLHQ_WSJGF,tag.XLXSBJDCLHQ_WSJG = sor.XLXSBJDCLHQ_WSJG, ");
                                SQL.Add("                              tag.XLXSBJDCLHQ_JGYBJCLID1 = sor.XLXSBJDCLHQ_JGYBJCLID1,tag.XLXSBJDCLHQ_HSJG1 = sor.XLXSBJDCLHQ_HSJG1, ");
                                SQL.Add("                              tag.XLXSBJDCLHQ_WSJG1 = sor.XLXSBJDCLHQ_WSJG1,tag.XLXSBJDCLHQ_JGBL1 = sor.XLXSBJDCLHQ_JGBL1, ");
                                SQL.Add("                              tag.XLXSBJDCLHQ_WHRID = :pWHRID,tag.XLXSBJDCLHQ_WHR = :pWHR, tag.XLXSBJDCLHQ_WHSJ = :pWHSJ ");
                                // When there is no match, a row is inserted under the new id with
                                // the old prices and the current user and time.
                                SQL.Add(" when not matched then insert (XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_HSJGF,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_WSJG,");
                                SQL.Add("       XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_JGBL1,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHSJ) ");
                                SQL.Add("     values(:pBJDID,sor.XLXSBJDCLHQ_BJCLID,sor.XLXSBJDCLHQ_HSJG,sor.XLXSBJDCLHQ_HSJGF,sor.XLXSBJDCLHQ_WSJGF,sor.XLXSBJDCLHQ_WSJG, ");
                                SQL.Add("       sor.XLXSBJDCLHQ_JGYBJCLID1,sor.XLXSBJDCLHQ_HSJG1,sor.XLXSBJDCLHQ_WSJG1,sor.XLXSBJDCLHQ_JGBL1,:pWHRID,:pWHR,:pWHSJ )");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                // In both MERGE statements, the old id is trimmed before binding.
                                SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value.Trim();
                                SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                dberp.ExecSQL(SQL);

                                //复制物料
                                SQL.Clear();
                                // Same MERGE for XLXSBJDWLHQ, keyed by WLID instead of BJCLID,
                                // with the same update-or-insert behaviour.
                                SQL.Add(" MERGE INTO XLXSBJDWLHQ tag ");
                                SQL.Add(" using ");
                                SQL.Add(" ( ");
                                SQL.Add(" select XLXSBJDWLHQ_BJDID,XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_HSJGF,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_WSJG,XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_JGBL1 ");
                                SQL.Add(" from XLXSBJDWLHQ ");
                                SQL.Add(" where XLXSBJDWLHQ_BJDID = :pOLDBJDID ");
                                SQL.Add(" ) sor ");
                                // As above, the new id on the target side keeps the match within
                                // the new quote.
                                SQL.Add(" on (tag.XLXSBJDWLHQ_WLID = sor.XLXSBJDWLHQ_WLID ");
                                SQL.Add("   AND sor.XLXSBJDWLHQ_BJDID = :pOLDBJDID ");
                                SQL.Add("   AND tag.XLXSBJDWLHQ_BJDID = :pBJDID ) ");
                                SQL.Add(" when matched then update set tag.XLXSBJDWLHQ_HSJG = sor.XLXSBJDWLHQ_HSJG,tag.XLXSBJDWLHQ_HSJGF = sor.XLXSBJDWLHQ_HSJGF,");
                                SQL.Add("                              tag.XLXSBJDWLHQ_WSJGF = sor.XLXSBJDWLHQ_WSJGF,tag.XLXSBJDWLHQ_WSJG = sor.XLXSBJDWLHQ_WSJG, ");
                                SQL.Add("                              tag.XLXSBJDWLHQ_JGYBJCLID1 = sor.XLXSBJDWLHQ_JGYBJCLID1,tag.XLXSBJDWLHQ_HSJG1 = sor.XLXSBJDWLHQ_HSJG1, ");
                                SQL.Add("                              tag.XLXSBJDWLHQ_WSJG1 = sor.XLXSBJDWLHQ_WSJG1,tag.XLXSBJDWLHQ_JGBL1 = sor.XLXSBJDWLHQ_JGBL1, ");
                                SQL.Add("                              tag.XLXSBJDWLHQ_WHRID = :pWHRID,tag.XLXSBJDWLHQ_WHR = :pWHR, tag.XLXSBJDWLHQ_WHSJ = :pWHSJ ");
                                SQL.Add(" when not matched then insert (XLXSBJDWLHQ_BJDID,XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_HSJGF,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_WSJG, ");
                                SQL.Add("       XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_JGBL1,XLXSBJDWLHQ_WHRID,XLXSBJDWLHQ_WHR,XLXSBJDWLHQ_WHSJ)");
                                SQL.Add("     values(:pBJDID,sor.XLXSBJDWLHQ_WLID,sor.XLXSBJDWLHQ_HSJG,sor.XLXSBJDWLHQ_HSJGF,sor.XLXSBJDWLHQ_WSJGF,sor.XLXSBJDWLHQ_WSJG, ");
                                SQL.Add("           sor.XLXSBJDWLHQ_JGYBJCLID1,sor.XLXSBJDWLHQ_HSJG1,sor.XLXSBJDWLHQ_WSJG1,sor.XLXSBJDWLHQ_JGBL1,:pWHRID,:pWHR,:pWHSJ )");
                                SQL.ParamByName("pBJDID").Value = ((TextBox)txtBJDID).Text.Trim();
                                SQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value.Trim();

                                SQL.ParamByName("pWHR").Value = CurSession.UserName;
                                SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                                dberp.ExecSQL(SQL);
                            }

                            // When set, this runs CalcAfterBJDYZZChange for the new quote. Its
                            // optional inputs are empty strings, false flags and
                            // DateTime.MinValue, with the BJU002 and BJU003 options and the
                            // current user.
                            if (bHasChanged == true)
                            {
                                //重新刷印章
                                XLBJDCalcUtils.CalcAfterBJDYZZChange(dberp, SQL, ((TextBox)txtBJDID).Text.Trim(), 1, "", false, false, false, "", DateTime.MinValue,
                                    GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"), CurSession.UserId, CurSession.UserName, ref sErrMsg);

                                // The message names bidCategory.QuoteCode, or a fixed default
                                // label when that code is empty.
                                ShowMessage(string.Format("复制完成，并已重新完成{0}计算！", bidCategory.QuoteCode.Equals("") ? "报价" : bidCategory.QuoteCode) + "\r\n");
                            }
                            else
                            {
                                if (!bWQFZ)
                                {
                                    //重新计算主体成本
                                    XLBJDUtils.UpdateXLXSBJD(dberp, SQL, ((TextBox)txtBJDID).Text.Trim(), bidCategory.QuoteBaseMaterialType, bidCategory.AccessoryMaterialType,
                                                            bidCategory.MinSubMaterialType, bidCategory.ProcessingFee, "", "", bidCategory.OutsourcedItemId,bidCategory.QuoteShippingFee);
                                }
                            }
                        }                       
                    }
                }
            }
        }
    }
}
