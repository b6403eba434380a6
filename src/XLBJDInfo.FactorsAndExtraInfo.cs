/*
 * Sets one pricing-factor value on many lines of a quote inside a database transaction and
 * recalculates what depends on it. It also builds and then enables or fills a grid of extra-info
 * input controls driven by a settings table, fills the price-table combo and looks up a few ids.
 * PLTJ_BJDYZ writes a factor column whose name is built at runtime and checked by IsColumnSuffix.
 * It then either calls XLBJDCalcUtils.CalcAfterBJDYZZChange or, for factors flagged as additional
 * calculation items, reruns the XLBJDUtils formula updates. setFJXXControlState finds the controls
 * that LoadFJXX created by a prefix plus the same XLXSBJKZXX_ column name, so it only affects
 * controls that LoadFJXX has already built.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW;
using BraraRia.N_PUBLIC;
using System.Text;
using BraraRia.N_MODEL.IExport;
using BraraRia.N_MISPROAS.MAS;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Failures are not thrown to the caller. They end in a rollback and a message in
        /// sErrorMsg, so callers must check that string after the call. The caller's sErrorMsg is
        /// also compared with "" after recalculation, which means the helpers report their errors
        /// through it.
        /// </summary>
        public static void PLTJ_BJDYZ(string sBJDXHList, int VnewID, string sBJDID, string sYZID, double fYZZ, bool bTLCP, string sTLcpList, string sTcpList,
            double fTcpYZZ, string sLcpList, double fLcpYZZ, bool bYBJ, bool bWG, bool bFWG, string sJMBGSYZID, string sWHRID, string sWHR, string sBJU002, string sBJU003, ref string sErrorMsg)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            try
            {
                // Everything below runs in this one transaction until the commit at the end,
                // except that the Oracle path further down commits part of it early.
                db.BeginTrans();

                // Quotes are doubled because the id is pasted into literal SQL text rather than
                // bound as a parameter.
                string sBJDIDSql = (sBJDID ?? "").Replace("'", "''");
                // Every "BJ" in the factor id is removed, and what remains is the column suffix.
                // For example, "BJ05" gives "05" and the column XLXSBJDYZZ0_YZZ05. A null sYZID
                // throws here and goes straight to the rollback path.
                string sYZZCol = sYZID.Replace("BJ", "");
                // The suffix goes into a column name, so it is limited to letters, digits and
                // underscores. An empty suffix passes this check.
                if (!IsColumnSuffix(sYZZCol))
                    throw new Exception("调价因子编号无效：" + sYZID);
                String sSQL = "";
                // With bTLCP set, two different values are written by product group: fTcpYZZ to
                // rows whose model's DTCLID is in sTcpList, then fLcpYZZ to rows whose DTCLID is
                // in sLcpList.
                if (bTLCP)
                {
                    // The model used for the match is XLXSBJDGYJD_CKXLXHID when it is not null or
                    // ' ', otherwise the line's own XLXSBJDMX_XLXHID, uppercased before the join
                    // to XLXHB.
                    sSQL = string.Format(@"update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ{0}={1} where XLXSBJDYZZ0_BJDID='{2}' 
                                                   and exists(select 1 from XLXSBJDMX 
                                                   left join XLXSBJDGYJD on XLXSBJDGYJD_BJDID = XLXSBJDMX_BJDID and XLXSBJDGYJD_BJDXH = XLXSBJDMX_XH
                                                   left join XLXHB on XLXHB_XLXHID=UPPER(case when isnull(XLXSBJDGYJD_CKXLXHID,' ') = ' ' then  XLXSBJDMX_XLXHID 
                                                   else XLXSBJDGYJD_CKXLXHID end) 
                                                   where XLXSBJDMX_BJDID=XLXSBJDYZZ0_BJDID and XLXSBJDMX_XH=XLXSBJDYZZ0_XH
                                                   and {3}",
                        sYZZCol, fTcpYZZ, sBJDIDSql, CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTcpList));
                    // These filters sit inside the exists subquery and act on the detail line. bWG
                    // keeps only 'Y' lines and bFWG keeps 'N' or null lines, so with both set no
                    // line matches.
                    if (bYBJ) sSQL += " and XLXSBJDMX_JGBBJ<>0 ";
                    if (bWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'Y' ";
                    if (bFWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N' ";
                    // Closes the exists; the filters after this act on the factor rows themselves.
                    sSQL += " ) ";
                    // An empty list means every line of the quote. The list must not be null,
                    // because Equals is called on it.
                    if (!sBJDXHList.Equals(""))
                        sSQL += " and " + CMISproDataBase.GetWhereEqual("XLXSBJDYZZ0_XH", sBJDXHList);
                    // A positive VnewID limits the update to the lines stored under that id in
                    // V_BJDXH; zero or a negative value adds no limit.
                    if (VnewID > 0)
                    {
                        sSQL += " and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim() + " and V_BJDXH_BJDID = XLXSBJDYZZ0_BJDID and V_BJDXH_BJDXH = XLXSBJDYZZ0_XH) ";
                    }
                    db.ExecSQL(sSQL);

                    // Same statement shape as the first update, for the second product list. A
                    // line whose DTCLID is in both lists ends with fLcpYZZ, because this update
                    // runs later.
                    sSQL = string.Format(@"update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ{0}={1} where XLXSBJDYZZ0_BJDID='{2}' 
                                                   and exists(select 1 from XLXSBJDMX 
                                                   left join XLXSBJDGYJD on XLXSBJDGYJD_BJDID = XLXSBJDMX_BJDID and XLXSBJDGYJD_BJDXH = XLXSBJDMX_XH
                                                   left join XLXHB on XLXHB_XLXHID=UPPER(case when isnull(XLXSBJDGYJD_CKXLXHID,' ') = ' ' then  XLXSBJDMX_XLXHID 
                                                   else XLXSBJDGYJD_CKXLXHID end) 
                                                   where XLXSBJDMX_BJDID=XLXSBJDYZZ0_BJDID and XLXSBJDMX_XH=XLXSBJDYZZ0_XH
                                                   and {3}",
                        sYZZCol, fLcpYZZ, sBJDIDSql, CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sLcpList));
                    if (bYBJ) sSQL += " and XLXSBJDMX_JGBBJ<>0 ";
                    if (bWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'Y' ";
                    if (bFWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N' ";
                    sSQL += " ) ";
                    if (!sBJDXHList.Equals(""))
                        sSQL += " and " + CMISproDataBase.GetWhereEqual("XLXSBJDYZZ0_XH", sBJDXHList);
                    if (VnewID > 0)
                    {
                        sSQL += " and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim() + " and V_BJDXH_BJDID = XLXSBJDYZZ0_BJDID and V_BJDXH_BJDXH = XLXSBJDYZZ0_XH) ";
                    }
                    db.ExecSQL(sSQL);

                    // When the adjusted factor is the one named by sJMBGSYZID, XLXSBJDMX_JMBGS is
                    // cleared on the affected lines. This match uses sTLcpList and only the line's
                    // own XLXSBJDMX_XLXHID, not the reference model used above.
                    if (sJMBGSYZID.Equals(sYZID))
                    {
                        sSQL = string.Format(@"update XLXSBJDMX set XLXSBJDMX_JMBGS=null where XLXSBJDMX_BJDID='{0}' 
                                                   and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID)
                                                   and {1}",
                            sBJDIDSql, CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList));
                        // The exists closes before the line filters, which here apply directly to
                        // XLXSBJDMX.
                        sSQL += " ) ";
                        if (bYBJ) sSQL += " and XLXSBJDMX_JGBBJ<>0 ";
                        if (bWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'Y' ";
                        if (bFWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N' ";
                        if (!sBJDXHList.Equals(""))
                            sSQL += " and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList);
                        if (VnewID > 0)
                        {
                            sSQL += " and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim() + " and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ";
                        }
                        db.ExecSQL(sSQL);
                    }
                }
                else
                {
                    // Without bTLCP, the single value fYZZ goes to every factor row whose detail
                    // line passes the flag, list and VnewID filters.
                    sSQL = string.Format(@"update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ{0}={1} where XLXSBJDYZZ0_BJDID='{2}' and exists(select 1 from XLXSBJDMX where XLXSBJDMX_BJDID=XLXSBJDYZZ0_BJDID and XLXSBJDMX_XH=XLXSBJDYZZ0_XH ",
                        sYZZCol, fYZZ, sBJDIDSql);
                    if (bYBJ) sSQL += " and XLXSBJDMX_JGBBJ<>0 ";
                    if (bWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'Y' ";
                    if (bFWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N' ";
                    sSQL += " ) ";
                    if (!sBJDXHList.Equals(""))
                        sSQL += " and " + CMISproDataBase.GetWhereEqual("XLXSBJDYZZ0_XH", sBJDXHList);
                    if (VnewID > 0)
                    {
                        sSQL += " and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim() + " and V_BJDXH_BJDID = XLXSBJDYZZ0_BJDID and V_BJDXH_BJDXH = XLXSBJDYZZ0_XH) ";
                    }
                    db.ExecSQL(sSQL);
                    if (sJMBGSYZID.Equals(sYZID))
                    {
                        // The clear in this branch has no product-group condition, only the same
                        // line filters.
                        sSQL = string.Format(@"update XLXSBJDMX set XLXSBJDMX_JMBGS=null where XLXSBJDMX_BJDID='{0}'",
                            sBJDIDSql);
                        if (bYBJ) sSQL += " and XLXSBJDMX_JGBBJ<>0 ";
                        if (bWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'Y' ";
                        if (bFWG) sSQL += " and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N' ";
                        if (!sBJDXHList.Equals(""))
                            sSQL += " and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList);
                        if (VnewID > 0)
                        {
                            sSQL += " and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim() + " and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ";
                        }
                        db.ExecSQL(sSQL);
                    }
                }

                // A factor counts as an additional calculation item when XLXSTZYZ has a row for it
                // with MXBH 'BJD' and BCYTJ 'Y'; a null BCYTJ counts as 'N'. Other factors take
                // the general recalculation.
                if (!CMISproDataBase.ExistsRecord("DBERP", String.Format("select 1 FROM XLXSTZYZ WHERE XLXSTZYZ_MXBH='BJD' AND  XLXSTZYZ_YZID='{0}' and isnull(XLXSTZYZ_BCYTJ,'N')='Y'", sYZID.Trim().Replace("'", "''"))))
                {
                    // Recalculates the affected lines. Errors come back through sErrorMsg and are
                    // turned into an exception below.
                    XLBJDCalcUtils.CalcAfterBJDYZZChange(db, sql, sBJDID, 1, sBJDXHList, bYBJ, bWG, bFWG, sTLcpList, DateTime.MinValue, sBJU002, sBJU003, sWHRID, sWHR, ref sErrorMsg);
                }
                else
                {
                    //如果调的是附加计算项，则重算附加计算项
                    sql.Clear();
                    // Reads the quote's BJFLID. If the quote row is missing, nothing is
                    // recalculated, but the factor updates are still committed.
                    sql.Add("select XLXSBJD_BJFLID from XLXSBJD where XLXSBJD_BJDID=:pBJDID ");
                    sql.ParamByName("pBJDID").Value = sBJDID;
                    DataSet dsTemp = db.OpenDataSet(sql);
                    if (dsTemp.Tables[0].Rows.Count > 0)
                    {
                        // On Oracle, the factor updates so far are committed and a new transaction
                        // is opened before the formula updates. A later failure then rolls back
                        // only the work done after this point.
                        if (db.DriverName == "ORACLE")
                        {
                            if (db.InTransaction)
                            {
                                db.CommitTrans();
                                db.BeginTrans();
                            }
                        }

                        // Only the first row is used.
                        string sBJFLID = dsTemp.Tables[0].Rows[0][0].ToString().Trim();
                        PricingCategoryInfo entityTemp = XLBJDUtils.GetBJFLXX(sBJFLID);
                        bool bUpdateBjd = false;
                        // This is a substring test on the formula text, so any text containing the
                        // id matches. For example, a formula using "BJ12" also matches the id
                        // "BJ1".
                        if (entityTemp.MinSubFormula.Contains(sYZID.Trim()))
                        {
                            XLBJDUtils.UpdateMinimumPriceFormula(db, sql, sBJDID, sBJFLID, sBJU002, sBJDXHList, 1, bYBJ, false, bWG, bFWG, sTLcpList, DateTime.MinValue);
                            bUpdateBjd = true;
                        }
                        // The calculation formula is also rerun whenever the minimum-price formula
                        // was just updated.
                        if (entityTemp.CalcFormula.Contains(sYZID.Trim()) || bUpdateBjd)
                        {
                            XLBJDUtils.UpdateJSJGS(db, sql, sBJDID, sBJFLID, sBJU002, "", 1);
                            bUpdateBjd = true;
                        }
                        // The quote header is refreshed only when at least one of the two formula
                        // updates ran.
                        if (bUpdateBjd)
                            XLBJDUtils.UpdateXLXSBJD(db, sql, sBJDID, entityTemp.QuoteBaseMaterialType, entityTemp.AccessoryMaterialType,
                                entityTemp.MinSubMaterialType, entityTemp.ProcessingFee, "", "", entityTemp.OutsourcedItemId, entityTemp.QuoteShippingFee);
                    }
                }

                // Turns errors reported by the recalculation helpers into an exception, so they
                // reach the rollback.
                if (!sErrorMsg.Equals(""))
                    throw new Exception(sErrorMsg);

                db.CommitTrans();
            }
            catch (Exception ex)
            {
                // Replaces the message with a fixed prefix plus the exception text. Errors raised
                // from sErrorMsg therefore appear after the prefix.
                sErrorMsg = "批量调价出现错误，请联系系统管理员！" + ex.Message;
                db.RollbackTrans();
            }

        }

        /// <summary>
        /// Returns true only when each character is an ASCII letter, digit or underscore; an empty
        /// string returns true because the loop never runs.
        /// </summary>
        private static bool IsColumnSuffix(string s)
        {
            foreach (char c in s)
            {
                if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_'))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Counts the length in GB2312 bytes rather than characters. ASCII characters take one byte
        /// and GB2312 Chinese characters take two, so "a中" gives 3.
        /// </summary>
        private int getStringByte(string text)
        {
            Encoding encoding = Encoding.GetEncoding("GB2312");
            byte[] bytes = encoding.GetBytes(text);
            return bytes.Length;
        }

        /// <summary>
        /// Rebuilds the extra-info grid, with up to four label-and-control pairs per table row. The
        /// build is skipped when the div already holds tableXLXSBJKZXX, unless sControlState is "A"
        /// or "C".
        /// </summary>
        private void LoadFJXX(bool bAddValues, string sControlState, string sBJDID, HtmlGenericControl divFJXX, string sHidJSLMList)
        {
            if (!sControlState.Equals("A"))
            {
                if (divFJXX.Controls.Count > 0)
                    if (divFJXX.Controls[0].ID != null)
                        if (divFJXX.Controls[0].ID.Equals("tableXLXSBJKZXX"))    //如果是加载过了，那么如果不是修改状态的话就不必加载了
                            if (!sControlState.Equals("C"))
                                return;
            }

            // Old controls are removed so the grid is never duplicated on a rebuild.
            divFJXX.Controls.Clear();

            Table table = new Table();
            table.ID = "tableXLXSBJKZXX";
            table.Attributes.Add("cellpadding", "0");
            table.Attributes.Add("align", "left");
            table.Attributes.Add("cellspacing", "0");
            table.Attributes.Add("width", "100%");
            TableRow row = new TableRow();
            int nCount = 0;    //在行中添加一个控件就记录一下

            // These are the quote's saved values. With no saved row, bAddValues is forced off so
            // that row 0 is never read.
            DataSet dsXLXSBJKZXX = entity.LoadControlSettings(sBJDID);
            if (dsXLXSBJKZXX.Tables[0].Rows.Count == 0)
                bAddValues = false;

            DataSet ds = XLBJDUtils.GetControlSettings();   //将所有的控制项插入到表中
            // nRows counts the table rows in use, including the current one, and sets the div
            // height at the end.
            int nRows = 1;   //加载出来的规格有多少行
            // bAdd stays true only while the current row has no fields yet. Any field that is not
            // type D sets it false.
            bool bAdd = true;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Fields whose DYZD text occurs anywhere in sHidJSLMList are left out of the grid.
                if (sHidJSLMList.Contains(ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim()))
                    continue;

                //判断维护标志
                string sTemp = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_XSBZ"].ToString().Trim();
                if (!sTemp.Equals(""))
                {
                    // An empty txtWPID falls back to the fixed id "0010".
                    string sWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                    // Wrapping both sides in commas makes this a whole-item match. For example,
                    // the list "01,0010" becomes ",01,0010,", which contains ",0010," but not
                    // ",001,".
                    sTemp = "," + sTemp + ",";
                    if (!sTemp.Contains("," + sWPID + ","))
                    {
                        continue;
                    }
                }
                //判断适用报价方式
                sTemp = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SYBJFLID"].ToString().Trim();
                if (!sTemp.Equals(""))
                {
                    // Same comma-list test against the category chosen in CategoryCombo.
                    string sBJFLID = CategoryCombo.SelectedValue.Trim();
                    sTemp = "," + sTemp + ",";
                    if (!sTemp.Contains("," + sBJFLID + ","))
                    {
                        continue;
                    }
                }

                // When a row already has four fields, it is added to the table and a new row is
                // started and counted.
                if (nCount == 4)    //到一行已经放了四个元素就要换行了
                {
                    if (row != null)
                        table.Rows.Add(row);
                    row = new TableRow();
                    bAdd = true;
                    nCount = 0;

                    nRows += 1;
                }

                bool bBT = ds.Tables[0].Rows[i]["BT"].ToString().Trim().Equals("Y");
                row.Height = 20;
                string sDYZD = "XLXSBJKZXX_" + ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                string sValue = "";
                // In add state the field starts from its initial value. A saved value overrides
                // that whenever bAddValues is set, and the column named sDYZD must exist in the
                // saved row.
                if (sControlState.Equals("A"))     //新增状态
                    sValue = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_QSZ"].ToString().Trim();
                if (bAddValues)
                    sValue = dsXLXSBJKZXX.Tables[0].Rows[0][sDYZD].ToString().Trim();
                string sLabelText = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MC"].ToString().Trim();
                // Type D fields use the whole row: the counter is set to 4 so that the next field
                // starts a new row.
                if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("D"))
                {
                    int nRowSpan = 0;
                    // The current row is empty here, and it was already counted. The span is added
                    // and then one is removed, because the next field's row break adds one again.
                    // Example: a span of 3 gives +3, -1 and then +1 at the next break, for three
                    // rows in all.
                    if (bAdd)
                    {
                        nCount = 4;
                        nRowSpan = CMISproConvert.StrToInt(ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_ROWS"].ToString().Trim(), 3);
                        XLXSBJFJXX.createLabel(row, sDYZD, sLabelText, nRowSpan);
                        XLXSBJFJXX.createTextBox(row, sDYZD, bBT, sValue, nRowSpan == 0 ? 1 : nRowSpan, 0, 7, PageWidth);
                        nRows += (nRowSpan == 0 ? 1 : nRowSpan);
                        nRows--;    //减是因为后期要加
                    }
                    else
                    {
                        // A partly filled row is padded with (4 - nCount) * 2 cells, one label and
                        // one control per missing field. It is then closed, and the D field goes
                        // on a new row that has not been counted yet, so the full span is added.
                        if (nCount != 4 && nCount != 0)
                        {
                            XLXSBJFJXX.createTableCell(row, (4 - nCount) * 2, nRows);
                        }
                        if (row != null) table.Rows.Add(row);
                        row = new TableRow();
                        row.Height = 20;
                        nCount = 4;
                        nRowSpan = CMISproConvert.StrToInt(ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_ROWS"].ToString().Trim(), 3);
                        XLXSBJFJXX.createLabel(row, sDYZD, sLabelText, nRowSpan);
                        XLXSBJFJXX.createTextBox(row, sDYZD, bBT, sValue, nRowSpan == 0 ? 1 : nRowSpan, 0, 7, PageWidth);
                        nRows += (nRowSpan == 0 ? 1 : nRowSpan);
                    }

                    bAdd = true;
                }
                else
                {
                    // Every field that is not type D adds a label with span 0 and takes one of the
                    // four slots, even when its type or input mode matches none of the branches
                    // below.
                    bAdd = false;
                    XLXSBJFJXX.createLabel(row, sDYZD, sLabelText, 0);

                    if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("A"))    //数字类型
                    {
                        bool bReadOnly = false;
                        // A numeric field with MJSQL shows the first column of the first row that
                        // this query returns, with {BJDID} replaced by the escaped quote id.
                        string sLSQL = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJSQL"].ToString().Trim();
                        if (!sLSQL.Equals(""))    //是混合控件
                        {
                            sLSQL = sLSQL.Replace("{BJDID}", (sBJDID ?? "").Replace("'", "''"));
                            try
                            {
                                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                                SqlBuilder sql = new SqlBuilder(db);
                                sql.Clear();
                                sql.Add(sLSQL);
                                DataSet dsZZ = db.OpenDataSet(sql);
                                if (dsZZ.Tables[0].Rows.Count > 0)
                                {
                                    sValue = dsZZ.Tables[0].Rows[0][0].ToString().Trim();
                                }
                            }
                            catch
                            { }
                            bReadOnly = true;
                        }
                        XLXSBJFJXX.createNumTextBox(row, sDYZD, bBT, CMISproConvert.StrToFloat(sValue, 0), ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_JLDW"].ToString().Trim());
                        if (bReadOnly)
                        {
                            // The numeric box is looked up in this row by "txt" plus the column
                            // name. If it is not found, it stays editable.
                            gtNumTextBox gtNumTextBoxTemp = (gtNumTextBox)row.FindControl("txt" + sDYZD);
                            if (gtNumTextBoxTemp != null)
                                gtNumTextBoxTemp.ReadOnly = true;
                        }
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("B"))   //下拉列表
                    {
                        // For type B fields, input mode A creates a text box, B a combo box and C
                        // a checked drop-down list, the last two built from MJLB and MJSQL. Any
                        // other mode gets only the label.
                        if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("A"))
                        {
                            XLXSBJFJXX.createTextBox(row, sDYZD, bBT, sValue, CMISproConvert.StrToInt(ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_ROWS"].ToString().Trim()),
                                CMISproConvert.StrToInt(ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_WIDTH"].ToString().Trim()), 1, 1000);
                        }
                        else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("B"))
                        {
                            XLXSBJFJXX.createComboBox(row, sDYZD, bBT, sValue, ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJLB"].ToString().Trim(), ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJSQL"].ToString().Trim(),
                                CMISproConvert.StrToInt(ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_WIDTH"].ToString().Trim()));
                        }
                        else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("C"))
                        {
                            XLXSBJFJXX.createCheckedDropDownList(row, sDYZD, bBT, sValue, ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJLB"].ToString().Trim(), ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJSQL"].ToString().Trim(),
                                CMISproConvert.StrToInt(ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_WIDTH"].ToString().Trim()));
                        }
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("C"))
                    {
                        XLXSBJFJXX.createDateTimeTextBox(row, sDYZD, bBT, sValue);
                    }

                    nCount += 1;
                }
            }
            //最后无论如何要把row添加至table中
            if (!(nCount == 4))    //如果nCount==4说明row中已经放了四个元素了，就没必要再加一个空的td标签了
            {
                XLXSBJFJXX.createTableCell(row, (4 - nCount) * 2, nRows);
            }
            table.Rows.Add(row);

            divFJXX.Controls.Add(table);
            // Each counted row is given 27 px. For example, six ordinary fields fill two rows,
            // which gives a height of 54px.
            int tempHightPx = nRows * 27;
            divFJXX.Style["height"] = tempHightPx.ToString().Trim() + "px";
        }

        /// <summary>
        /// Enables or disables the controls built by LoadFJXX and, when asked, fills them with the
        /// quote's saved values. Fields that LoadFJXX skipped are not found and are passed over.
        /// </summary>
        private void setFJXXControlState(HtmlGenericControl divFJXX, bool bEnable, string sBJDID, bool bSetValue, string sControlState)
        {
            //只有当附加报价信息可见的情况下才进行控制
            if (!divFJXXLabel.Visible)
                return;

            DataSet dsXLXSBJKZXX = null;
            if (bSetValue)
            {
                // With no saved row, bSetValue is turned off, so only the enabled states change.
                dsXLXSBJKZXX = entity.LoadControlSettings(sBJDID);
                if (dsXLXSBJKZXX.Tables[0].Rows.Count == 0)
                    bSetValue = false;
            }

            DataSet ds = XLBJDUtils.GetControlSettings();   //将所有的控制项插入到表中
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // bEnableSub is false when the field's WHBZ list does not contain the current
                // WPID. This is a separate setting from the XSBZ list that LoadFJXX uses to decide
                // which fields are shown.
                bool bEnableSub = true;

                //判断维护标志
                string sTemp = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_WHBZ"].ToString().Trim();
                string sWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                if (!sTemp.Equals(""))
                {
                    sTemp = "," + sTemp + ",";
                    if (!sTemp.Contains("," + sWPID + ","))
                    {
                        bEnableSub = false;
                    }
                }

                string sDYZD = "XLXSBJKZXX_" + ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("A"))
                {
                    gtNumTextBox gt = (gtNumTextBox)base.CurMaster.ContentFormControl.FindControl("txt" + sDYZD);
                    if (gt != null)
                    {
                        // Numeric fields backed by MJSQL are always disabled. Their value is
                        // reloaded by rerunning the query rather than read from the saved row.
                        bool bReadOnly = !ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJSQL"].ToString().Trim().Equals("");
                        gt.Enabled = bEnable && bEnableSub && !bReadOnly;
                        if (bSetValue)
                        {
                            if (bReadOnly)
                            {
                                string sLSQL = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJSQL"].ToString().Trim();
                                sLSQL = sLSQL.Replace("{BJDID}", (sBJDID ?? "").Replace("'", "''"));
                                try
                                {
                                    TDatabase db = TContextDatabases.GetDatabase("DBERP");
                                    SqlBuilder sql = new SqlBuilder(db);
                                    sql.Clear();
                                    sql.Add(sLSQL);
                                    DataSet dsZZ = db.OpenDataSet(sql);
                                    if (dsZZ.Tables[0].Rows.Count > 0)
                                    {
                                        gt.Value = CMISproConvert.StrToFloat(dsZZ.Tables[0].Rows[0][0].ToString().Trim(), 0);
                                    }
                                }
                                catch
                                { }
                            }
                            else
                                gt.Value = CMISproConvert.StrToFloat(dsXLXSBJKZXX.Tables[0].Rows[0][sDYZD].ToString().Trim(), 0);
                        }
                    }
                }
                else
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("B"))
                    {
                        if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("A"))
                        {
                            gtTextBox gt = (gtTextBox)base.CurMaster.ContentFormControl.FindControl("txt" + sDYZD);
                            if (gt != null)
                            {
                                // Same result as bEnable && bEnableSub.
                                gt.Enabled = bEnable ? bEnableSub : false;
                                if (bSetValue)
                                    gt.Text = dsXLXSBJKZXX.Tables[0].Rows[0][sDYZD].ToString().Trim();
                            }
                        }
                        else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("B"))
                        {
                            gtComboBox gt = (gtComboBox)base.CurMaster.ContentFormControl.FindControl("cbx" + sDYZD);
                            if (gt != null)
                            {
                                gt.Enabled = bEnable ? bEnableSub : false;
                                if (bSetValue)
                                    gt.SelectedValue = dsXLXSBJKZXX.Tables[0].Rows[0][sDYZD].ToString().Trim();
                            }
                        }
                        else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim().Equals("C"))
                        {
                            gtCheckedDropDownList gt = (gtCheckedDropDownList)base.CurMaster.ContentFormControl.FindControl("cbx" + sDYZD);
                            if (gt != null)
                            {
                                gt.Enabled = bEnable ? bEnableSub : false;
                                if (bSetValue)
                                    gt.SelectedValue = dsXLXSBJKZXX.Tables[0].Rows[0][sDYZD].ToString().Trim();
                            }
                        }
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("C"))
                    {
                        // Date fields are found by the "dat" prefix, and the saved text goes
                        // through ConvertDate before it is shown.
                        gtDateTimeTextBox gt = (gtDateTimeTextBox)base.CurMaster.ContentFormControl.FindControl("dat" + sDYZD);
                        if (gt != null)
                        {
                            gt.Enabled = bEnable ? bEnableSub : false;
                            if (bSetValue)
                                gt.Text = CMISproConvert.ConvertDate(dsXLXSBJKZXX.Tables[0].Rows[0][sDYZD].ToString().Trim());
                        }
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("D"))
                    {
                        // Type D fields are plain text boxes found by the "txt" prefix.
                        gtTextBox gt = (gtTextBox)base.CurMaster.ContentFormControl.FindControl("txt" + sDYZD);
                        if (gt != null)
                        {
                            gt.Enabled = bEnable ? bEnableSub : false;
                            if (bSetValue)
                                gt.Text = dsXLXSBJKZXX.Tables[0].Rows[0][sDYZD].ToString().Trim();
                        }
                    }



                }


            }

        }

        /// <summary>
        /// Refills the price-table combo from the tables for the chosen category, quote date and
        /// sales area. When the option string is not empty, only keys that occur in it are listed.
        /// </summary>
        private void SetcbxJGBID()
        {
            string sRightID1 = base.GetOption(100860018, "BJU053");
            Dictionary<String, String> dic = new Dictionary<string, string>();
            dic = XLBJDUtils.GetPriceTableIdsBySalesArea("", CategoryCombo.SelectedValue.Trim(), QuoteDate.Text.Trim(), SalesAreaCombo.SelectedValue.Trim());
            InstitutionCombo.ClearItems();
            foreach (KeyValuePair<String, String> temp in dic)
            {
                // This is a substring test on the option text, so a key is listed whenever its
                // text occurs anywhere in the option string.
                if (sRightID1.Contains(temp.Key) || sRightID1.Equals(""))
                    InstitutionCombo.Items.Add(new ListItem(temp.Value, temp.Key));
            }
            // In add state the first entry is selected and the change handler is called directly
            // with null arguments, so that the fields depending on the selection update.
            if (this.ControlState == TControlState.A && InstitutionCombo.Items.Count > 0)
            {
                InstitutionCombo.SelectedIndex = 0;
                cbxJGBID_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Returns the SYDWID of the person with this employee number. If the person exists but has
        /// no SYDWID, it returns the lowest GS_SYDWID; if there is no such person, it returns "".
        /// </summary>
        private static string GetSWDWID(string sUserGH)
        {
            string sswdw = "";
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            sql.Add("select RSRYJBXX_SYDWID   ");
            sql.Add("   from RSRYJBXX  ");
            sql.Add("   where 1=1  ");
            sql.Add("   and RSRYJBXX_GH = :pGH   ");
            sql.ParamByName("pGH").Value = sUserGH;
            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sswdw = ds.Tables[0].Rows[0][0].ToString().Trim();
                if (sswdw.Equals(""))
                {
                    sql.Clear();
                    sql.Add(" select GS_SYDWID,GS_GSMC from GS where 1=1 order by GS_SYDWID ");
                    ds = db.OpenDataSet(sql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sswdw = ds.Tables[0].Rows[0][0].ToString().Trim();
                    }
                }
            }
            return sswdw;
        }

        /// <summary>
        /// Matches the name against KH_MC or KH_YWMC through one bound parameter and returns the
        /// first KH_KHID, or "" when nothing matches.
        /// </summary>
        private string GetKHID(string sMC)
        {
            string sKHID = "";
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            sql.Add("select kh_khid   ");
            sql.Add("   from kh  ");
            sql.Add("   where 1=1 and (KH_MC = :pMC or KH_YWMC=:pMC) ");
            sql.ParamByName("pMC").Value = sMC;
            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sKHID = ds.Tables[0].Rows[0][0].ToString().Trim();
            }
            return sKHID;
        }

        /// <summary>
        /// Stores, under fGYKHID in V_GYKH, the distinct trimmed GYKH values that apply to this
        /// customer, then returns a WHERE fragment that reads them. The insert must run before the
        /// fragment is used, with the same id. This method only inserts and never deletes rows
        /// stored under that id.
        /// </summary>
        private String GetGYKHSQL(String sKHID, int fGYKHID)
        {
            string saL = "";
            // An empty customer id returns "" before any insert, so callers add no condition.
            if (string.IsNullOrEmpty(sKHID)) return saL;
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql1 = new SqlBuilder(db);
            sql1.Clear();
            sql1.Add("insert into V_GYKH (V_GYKH_ID, V_GYKH_GYKH)");
            sql1.Add("select distinct");
            sql1.Add("       :pID,");
            sql1.Add("       ltrim(rtrim(XLGYKMXXX_GYKH))");
            sql1.Add("from BZGYCS");
            sql1.Add("left join XLGYKMXXX");
            sql1.Add("       on XLGYKMXXX_GYCSID = BZGYCS_GYCSID");
            sql1.Add("where BZGYCS_GYCSMC = '客户代码'");
            sql1.Add("  and (");
            // Matches the id as a whole item of the comma list. For example, CSZ "A,K1" becomes
            // ",A,K1,", which is like "%,K1,%" for sKHID "K1".
            sql1.Add("       ((','||ltrim(rtrim(XLGYKMXXX_CSZ))||',') like :pCSZ)");
            // A null or blank CSZ means that the entry applies to every customer.
            sql1.Add("       or isnull(XLGYKMXXX_CSZ,' ')=' '");
            sql1.Add("      )");
            sql1.ParamByName("pID").Value = fGYKHID;
            sql1.ParamByName("pCSZ").Value = "%," + sKHID + ",%";
            db.ExecSQL(sql1);
            // The fragment begins with "and", so it is appended to an existing WHERE. It keeps
            // XLBZ rows whose DZSC is 'N' or null, or whose XLBZLXMC starts with a stored GYKH
            // followed by "/".
            saL = @"
                and
                (
                    isnull(XLBZ_DZSC,'N')='N'
                    or exists
                    (
                        select 1
                        from V_GYKH
                        where V_GYKH_ID = " + fGYKHID + @"
                        and rtrim(XLBZ_XLBZLXMC) like rtrim(V_GYKH_GYKH) + '/%'
                    )
                )";
            return saL;
        }

        private String GetHTMLString(String str, int flag)
        {
            // Passes 2 as the third argument of the three-argument overload.
            return GetHTMLString(str, flag, 2);
        }
    }
}
