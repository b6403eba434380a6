/*
 * Imports staged external quote lines into a quote's detail table, but only when the page's close
 * flag is "Y". Inside one transaction it can first delete lines imported earlier, then checks
 * every row's formula before anything is written. It then inserts each staged row as a detail
 * line, sometimes with a companion XLXSBJDYZZ0 row, moves the staged tables over to the target
 * quote and runs the recalculation helpers. New lines continue the quote's sequence numbers, and
 * the first new number (CZHMX) sets which rows the helpers handle. Any exception, or a non-empty
 * errMsg, rolls back all of it and shows the message; after a successful import the dialog closes
 * or loads the next staged document in the same MLFZH group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.List;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL.Web;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW.Task;
using BraraRia.N_WORKFLOW.Task.Web;
using BraraRia.N_WORKFLOW.Manager;
using BraraRia.N_WORKFLOW.Path.Task;
using System.Data;
using System.Data.SqlClient;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
 
        /// <summary>
        /// The page parameters are read once up front. All database work runs in one transaction on
        /// the DBERP connection. The close-or-open-next step at the end sits outside the BJDID
        /// check, so it also runs when no BJDID parameter is present.
        /// </summary>
        protected void btnDRMX_Click(object sender, EventArgs e)
        {
            //修订标记为“Y”，说明修订后导入本单批明细，可以执行，否则不能执行
            if (txtCloseFlag.Value.Equals("Y"))
            { 
                // Only the MeasureConvertProduct setting of this configuration is read, at the
                // remark step near the end of the row loop.
                QuoteSettings xLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860043);
                string WBBJDID = txtWBBJDID.Text.Trim();
                // sBJDID is the quote that the staged XLWBBJDMX rows are currently filed under.
                // Those rows are read and deleted by this value, inserted under BJDID, and later
                // moved from sBJDID to BJDID.
                string sBJDID = XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("SELBJDID"));
                // "0" means close the dialog after importing. Any other value is parsed as an
                // integer and used to find the next staged document in that group.
                string MLFZH = PageParam.GetRTrimString("MLFZH");
                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                // This single builder is reused for every statement that follows. Each use starts
                // with Clear before its text and named parameters are added.
                SqlBuilder sql = new SqlBuilder(db);
                PricingCategoryInfo xLXSBJFL = XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID"));
                // Decimal places for the imported unit price. The option value is used, or 5 when
                // the option is empty, and the category's ProductQuoteDecimals wins if it is
                // larger. Example: option empty gives 5, and a category value of 6 raises it to 6.
                int ZHCPMRXSWS = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
                ZHCPMRXSWS = (CMISproConvert.StrToInt(xLXSBJFL.ProductQuoteDecimals) > ZHCPMRXSWS ? CMISproConvert.StrToInt(xLXSBJFL.ProductQuoteDecimals) : ZHCPMRXSWS);
                // Clamped to the range 0..8. A category value of 10 gives 8; a negative option
                // value with a smaller category value gives 0.
                if (ZHCPMRXSWS < 0)
                    ZHCPMRXSWS = 0;
                else if (ZHCPMRXSWS > 8)
                    ZHCPMRXSWS = 8;
                //错误信息
                string errMsg = "";
                //首个新增行序号
                int CZHMX = 0;
                // Fallback unit for rows whose imported unit is empty and whose model gives no
                // unit either.
                string BJDTitle = GetOption(100860000, "BJU003");
                string BJLY = PageParam.GetRTrimString("BJLY");
                string BJFLID = PageParam.GetRTrimString("BJFLID");
                string BJDHQLY = PageParam.GetRTrimString("BJDHQLY");
                string BJRQ = PageParam.GetRTrimString("BJRQ");
                // Set after each detail insert. It gates the block that moves the staged tables
                // over and runs the recalculation.
                bool isFust = false;

                double bjSl = 0;
                // With no BJDID parameter nothing is imported and no transaction is opened.
                // Control goes straight to the dialog handling below.
                if (!string.IsNullOrEmpty(PageParam.GetRTrimString("BJDID")))
                {
                    try
                    {
                        string BJDID = PageParam.GetRTrimString("BJDID");

                        // Per-row scratch values declared outside the loop. Each iteration
                        // overwrites them before use.
                        string xlxhId = "";
                        string xlggId = "";
                        string xlbzId = "";
                        string dydjId = "";
                        string xlysId = "";
                        string defaultXlysId = "";
                        string bjcp = "";
                        string jldw = "";
                        double cpBj = 0;
                        double yxJg = 0;
                        double tem_CPBJXJ = 0;
                        double tem_BJJE_XJ = 0;
                        string tem_YZ = "";
                        string tem_YSCP = "";
                        string tem_KHWLID = "";
                        string tem_FBH = "";

                        string zHCPML = "", cPML = "", pwqdID = "", psqdWLMC = "", pwqdMS = "";

                        // Everything up to CommitTrans shares this transaction: the overwrite
                        // deletes, the formula check, the inserts, the updates and the helper
                        // calls. Both the formula-error path and the outer catch roll it back.
                        db.BeginTrans();

                        //如导入明细对话框存在是覆盖选项，则先行删除所有原来的明细行信息
                        if(ImportCheckField.Value.Trim().Equals("Y"))
                        {
                            //删除可能存在的压制系数明细信息

                            sql.Clear();
                            // The XLXSBJDYZZ0 rows must be deleted first. Their EXISTS test needs
                            // the matching XLXSBJDMX rows (same BJDID and XH with this WBBJDID),
                            // so deleting the detail rows first would leave these rows behind
                            // unmatched.
                            sql.Add(" delete from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID =:pBJDID and exists(select 1 from XLXSBJDMX ");
                            sql.Add("  where XLXSBJDMX_BJDID=XLXSBJDYZZ0_BJDID and XLXSBJDMX_XH=XLXSBJDYZZ0_XH and XLXSBJDMX_WBBJDID=:pWBBJDID) ");
                            sql.ParamByName("pWBBJDID").Value = WBBJDID;
                            sql.ParamByName("pBJDID").Value = sBJDID;
                            db.ExecSQL(sql);

                            sql.Clear();
                            sql.Add(" delete from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_WBBJDID=:pWBBJDID ");
                            sql.ParamByName("pWBBJDID").Value = WBBJDID;
                            sql.ParamByName("pBJDID").Value = sBJDID;
                            db.ExecSQL(sql);

                            // The overwrite flag is cleared after one use. A later import from the
                            // same page appends, unless the dialog sets the flag to "Y" again.
                            ImportCheckField.Value = "N";
                        }



                        // Current maxima of XH and XSSX for the target quote. Both counters are
                        // incremented before each insert, so new lines follow the existing ones.
                        // Single quotes in BJDID are doubled because the value is placed into a
                        // literal condition string.
                        int tem_xh = CMISproDataBase.GetMaxXH("DBERP", "XLXSBJDMX", "XLXSBJDMX_XH", "XLXSBJDMX_BJDID='" + BJDID.Replace("'", "''") + "'");
                        int tem_xssx = CMISproDataBase.GetMaxXH("DBERP", "XLXSBJDMX", "XLXSBJDMX_XSSX", "XLXSBJDMX_BJDID = '" + BJDID.Replace("'", "''") + "'");
                        sql.Clear();

                        // Reads the staged rows for this external document that are still filed
                        // under sBJDID. It joins material, model and spec tables so that a default
                        // colour and the DZSC flag come back with each row.
                        sql.Add("select XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH,XLWBBJDMX_WLID,XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID,XLWBBJDMX_ZHCPMLMC,XLWBBJDMX_CPMLMC,XLWBBJDMX_PWQDID,XLWBBJDMX_PWQDWLMC,XLWBBJDMX_PWQDMS,XLWBBJDMX_LSJGBBJ, ");
                        sql.Add("      XLWBBJDMX_YSCP,XLWBBJDMX_KHWLID,XLWBBJDMX_BJCP,XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_YXJG,XLWBBJDMX_YZ,XLWBBJDMX_FBH,XLWBBJDMX_CPBJXJ,XLWBBJDMX_BJJEXJ,XLWBBJDMX_JMBGS,' ' as JMBGSJSZ,isnull(XLWBBJDMX_WGCPBZ,' ') as XLWBBJDMX_WGCPBZ,XLWBBJDMX_XDBZ,XLWBBJDMX_BZ,XLBZ_DZSC,  ");
                        // Default colour priority: A matches usage, base model and structure. B
                        // matches usage and base model with a blank structure. C matches usage
                        // only. The first non-null wins.
                        sql.Add("      case when A.XLXSBJCPYS_XLYSID is null then (case when B.XLXSBJCPYS_XLYSID is null then C.XLXSBJCPYS_XLYSID else B.XLXSBJCPYS_XLYSID  end ) else A.XLXSBJCPYS_XLYSID end as XLYSID  ");
                        sql.Add("      from XLWBBJDMX ");
                        sql.Add("      left join XLBZ on XLBZ_XLBZID=XLWBBJDMX_XLBZID ");
                        sql.Add("      left join XLXHB on XLWBBJDMX_XLXHID=XLXHB_XLXHID ");
                        sql.Add("      left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID=XLWBBJDMX_XLGGID ");
                        sql.Add("      left join XLGGB on XLGGB_XLGGID=XLXSBJXLGGTHB_XLGGIDCH and XLGGB_XLGGJDGZ=XLXHB_XLGGJDGZ ");
                        sql.Add("      left join XLXSBJCPYS A on A.XLXSBJCPYS_CPYT=XLXHB_CPYT and  A.XLXSBJCPYS_XLJBXHID=XLXHB_XLJBXHID and A.XLXSBJCPYS_XXJGID=XLGGB_XXJGID ");
                        sql.Add("      left join XLXSBJCPYS B on B.XLXSBJCPYS_CPYT=XLXHB_CPYT and  B.XLXSBJCPYS_XLJBXHID=XLXHB_XLJBXHID and B.XLXSBJCPYS_XXJGID=' ' ");
                        sql.Add("      left join XLXSBJCPYS C on C.XLXSBJCPYS_CPYT=XLXHB_CPYT and  C.XLXSBJCPYS_XLJBXHID=' ' and C.XLXSBJCPYS_XXJGID=' '  ");
                        sql.Add("      WHERE 1 = 1");
                        sql.Add("      AND XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                        // Ordering by DRHH makes new XH and XSSX values follow the import line
                        // order.
                        sql.Add(" order by XLWBBJDMX_DRHH");

                        sql.ParamByName("pWBBJDID").Value = WBBJDID;
                        sql.ParamByName("pBJDID").Value = sBJDID;

                        DataSet ds = db.OpenDataSet(sql);

                        // When no staged rows match, nothing is inserted, the helpers are skipped,
                        // and the empty transaction is still committed.
                        if (ds.Tables[0].Rows.Count > 0)
                        {

                            // When the category has a SimplifiedReportUserId, every row's formula
                            // is evaluated in a separate pass before any insert. A single bad
                            // formula therefore aborts the import before any detail line is
                            // written.
                            if (!xLXSBJFL.SimplifiedReportUserId.Equals(""))
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    // A fresh evaluator is created for each row. Rows with a blank
                                    // formula skip evaluation and keep the blank JMBGSJSZ
                                    // placeholder.
                                    gtExpression tem_gtexp = new gtExpression();
                                    if (!ds.Tables[0].Rows[i]["XLWBBJDMX_JMBGS"].ToString().Trim().Equals(""))
                                    {
                                        try
                                        {
                                            // The adjustment rule is fetched inside the try. If
                                            // the lookup fails, the same formula error message is
                                            // shown.
                                            AdjustmentRuleInfo yZXX = XLBJDUtils.GetYZXXByYZID(xLXSBJFL.SimplifiedReportUserId);

                                            string jj_type = yZXX.SettleMode;

                                            // The formula result is rounded to 6 places, then
                                            // converted by SettleMode. JD gives (v-1)*100: 1.05
                                            // becomes 5.00. MD gives (1-v)*100: 0.95 becomes 5.00.
                                            // MX rounds to 4 places. Any other mode keeps the
                                            // 6-place value.
                                            double sj_jmbgs = NumberUtils.RoundX(tem_gtexp.Evaluate(ds.Tables[0].Rows[i]["XLWBBJDMX_JMBGS"].ToString().Trim()), 6);
                                            if (jj_type == "JD") sj_jmbgs = NumberUtils.RoundX((sj_jmbgs - 1) * 100, 2);
                                            if (jj_type == "MD") sj_jmbgs = NumberUtils.RoundX((1 - sj_jmbgs) * 100, 2);
                                            if (jj_type == "MX") sj_jmbgs = NumberUtils.RoundX(sj_jmbgs, 4);

                                            // JMBGSJSZ was selected as a ' ' placeholder column.
                                            // It now carries the computed value as text for the
                                            // insert loop.
                                            ds.Tables[0].Rows[i]["JMBGSJSZ"] = sj_jmbgs.ToString();                                           
                                        }
                                        catch
                                        {
                                            string tem_msg = "截面比公式";
                                            if (!string.IsNullOrEmpty(xLXSBJFL.SimplifiedReportCode.Trim()))
                                            {
                                                tem_msg = xLXSBJFL.SimplifiedReportCode.Trim();
                                            }
                                            // This path rolls back and returns on its own, so the
                                            // outer catch and its message are not reached. The
                                            // error names the failing row by DRHH.
                                            db.RollbackTrans();
                                            ShowMessage(string.Format("行号【{0}】的"+ tem_msg + "有误，请修正或清空后重试！", ds.Tables[0].Rows[i]["XLWBBJDMX_DRHH"].ToString().Trim()));
                                            return;
                                        }                                       
                                    }
                                }

                            }

                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                xlxhId = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                                xlggId = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                                xlbzId = ds.Tables[0].Rows[i]["XLWBBJDMX_XLBZID"].ToString().Trim();
                                // By default the grade text gets a lowercase k and an uppercase V,
                                // so "10KV" becomes "10kV". Category "04" then turns k back to K,
                                // which gives "10KV".
                                dydjId = ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim().Replace('K', 'k').Replace('v', 'V');
                                //如果是电磁线列，则等级字母统一大写
                                if (BJFLID == "04") dydjId = dydjId.Replace('k', 'K').Replace('v', 'V');
                                jldw = ds.Tables[0].Rows[i]["XLWBBJDMX_JLDW"].ToString().Trim();
                                bjcp = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();

                                //导出时导入单位为空，则根据线料号设置
                                if (jldw.Equals(""))
                                {
                                    // The unit lookup runs before an empty model ID is replaced
                                    // with "/", so an empty model is looked up as empty.
                                    string thisJldw = XLBJDInfo.GetUnitByLevelId(xlxhId);
                                    if (thisJldw.Equals(""))
                                        jldw = BJDTitle;
                                    else
                                        jldw = thisJldw;
                                }
                                // Empty model and spec IDs are stored as "/". The generated
                                // product name and the remark below also use "/".
                                if (xlxhId.Equals(""))
                                    xlxhId = "/";
                                if (xlggId.Equals(""))
                                    xlggId = "/";

                                // Incremented before use, so the first row gets the fetched
                                // maximum plus one.
                                tem_xh++;
                                tem_xssx++;
                                if (i == 0)
                                {
                                    CZHMX = tem_xh;
                                }
                                //计算压制值  
                                if (!xLXSBJFL.SimplifiedReportUserId.Equals(""))
                                {
                                    sql.Clear();
                                    // The target column is named from the category's
                                    // SimplifiedReportUserId with "BJ" removed. For example, an ID
                                    // of "BJ3" writes to XLXSBJDYZZ0_YZZ3.
                                    sql.Add(string.Format(" insert into XLXSBJDYZZ0(XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH,XLXSBJDYZZ0_YZZ{0} )", xLXSBJFL.SimplifiedReportUserId.Replace("BJ", "")));
                                    sql.Add(" values(");
                                    sql.Add(" :XLXSBJDYZZ0_BJDID,:XLXSBJDYZZ0_XH,:pYZZ)");
                                    sql.ParamByName("XLXSBJDYZZ0_BJDID").Value = BJDID;
                                    sql.ParamByName("XLXSBJDYZZ0_XH").Value = tem_xh;
                                    // A value computed in the formula pass takes precedence. Rows
                                    // without one use the lookup keyed by the category's
                                    // SimplifiedReportUserId.
                                    if (!ds.Tables[0].Rows[i]["JMBGSJSZ"].ToString().Trim().Equals(""))
                                        sql.ParamByName("pYZZ").Value = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["JMBGSJSZ"].ToString().Trim());
                                    else
                                    {
                                        //输入压制值
                                        Dictionary<string, double> keyValuePairs0 = XLBJDUtils.GetBJDYZZ0(BJFLID, ds.Tables[0].Rows[i]["XLWBBJDMX_WGCPBZ"].ToString().Trim().Equals("Y"),  false, jldw, BJDTitle, xlxhId, xlggId, xlbzId,dydjId, BJDID);
                                        // The dictionary indexer throws if that key is missing.
                                        // The outer catch then rolls back the whole import.
                                        sql.ParamByName("pYZZ").Value = keyValuePairs0[xLXSBJFL.SimplifiedReportUserId];
                                    }

                                    // The companion row uses the same BJDID and XH as the detail
                                    // line inserted next. This is the pairing the overwrite delete
                                    // relies on.
                                    db.ExecSQL(sql);
                                }

                                //插入表XLXSBJDMX
                                sql.Clear();

                                // The insert text is built first and its parameters are filled
                                // below. Every named parameter must receive a value before
                                // ExecSQL.
                                sql.Add(" insert into XLXSBJDMX( ");
                                sql.Add("      XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID,XLXSBJDMX_XDXLXHID, XLXSBJDMX_XLGGID,XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS, ");
                                sql.Add("      XLXSBJDMX_XLBZID,XLXSBJDMX_XDXLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_BJCPSD,XLXSBJDMX_WGCPBZ, ");
                                sql.Add("      XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_YXJG,XLXSBJDMX_YZ,XLXSBJDMX_FBH,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_BJSDBZ, ");
                                sql.Add("      XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB, XLXSBJDMX_JGBBJ,XLXSBJDMX_DZSC,XLXSBJDMX_WHR,XLXSBJDMX_WHRID,XLXSBJDMX_WHSJ,");
                                sql.Add("      XLXSBJDMX_BJJE,XLXSBJDMX_TZQBJJE,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_CLZL,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJJEXJ,");
                                sql.Add("      XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_WBBJDID,XLXSBJDMX_DRHH,XLXSBJDMX_WLID,XLXSBJDMX_JMBGS,XLXSBJDMX_LSJGBBJ,XLXSBJDMX_BZ) ");
                                sql.Add(" values(");
                                sql.Add("      :XLXSBJDMX_BJDID, :XLXSBJDMX_XH, :XLXSBJDMX_XSSX, :XLXSBJDMX_XLXHID,:XLXSBJDMX_XDXLXHID, :XLXSBJDMX_XLGGID,:XLXSBJDMX_ZHCPMLMC,:XLXSBJDMX_CPMLMC,:XLXSBJDMX_PWQDID,:XLXSBJDMX_PWQDWLMC,:XLXSBJDMX_PWQDMS, ");
                                sql.Add("      :XLXSBJDMX_XLBZID,:XLXSBJDMX_XDXLBZID, isnull(:XLXSBJDMX_DYDJID,' '), :XLXSBJDMX_XLYSID, :XLXSBJDMX_BJCP, :XLXSBJDMX_BJCPSD,:XLXSBJDMX_WGCPBZ, ");
                                sql.Add("      :XLXSBJDMX_JLDW, :XLXSBJDMX_BJSL, :XLXSBJDMX_TZQCPBJ,:XLXSBJDMX_TZCPBJ,:XLXSBJDMX_CPBJ,:XLXSBJDMX_YXJG,:XLXSBJDMX_YZ,:XLXSBJDMX_FBH,:XLXSBJDMX_YSCP,:XLXSBJDMX_KHWLID,:XLXSBJDMX_BJSDBZ, :XLXSBJDMX_JGBJJ, :XLXSBJDMX_CLCB, :XLXSBJDMX_JGBBJ, ");
                                sql.Add("      :XLXSBJDMX_DZSC, :XLXSBJDMX_WHR, :XLXSBJDMX_WHRID, :XLXSBJDMX_WHSJ,:XLXSBJDMX_BJJE,:XLXSBJDMX_TZQBJJE,:XLXSBJDMX_JGBBJJCE,:XLXSBJDMX_JGBBJJCL,:XLXSBJDMX_CLZL,");
                                sql.Add("      :XLXSBJDMX_CPBJXJ,:XLXSBJDMX_BJJEXJ,:XLXSBJDMX_BJDHQCLCB,:XLXSBJDMX_CLCBJCL,:XLXSBJDMX_JGBBJLJJCL,:XLXSBJDMX_WBBJDID,:XLXSBJDMX_DRHH,:XLXSBJDMX_WLID,:XLXSBJDMX_JMBGS,:XLXSBJDMX_LSJGBBJ,:XLXSBJDMX_BZ)");

     
                                // The imported colour is kept, the query's default colour is the
                                // fallback, and "BK" is used when both are empty.
                                xlysId = ds.Tables[0].Rows[i]["XLWBBJDMX_XLYSID"].ToString().Trim();
                                defaultXlysId = ds.Tables[0].Rows[i]["XLYSID"].ToString().Trim();
                                // The imported price is rounded to the clamped ZHCPMRXSWS.
                                cpBj = XLBJDUtils.RoundSZ(CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLWBBJDMX_CPBJ"].ToString().Trim()), ZHCPMRXSWS);
                                yxJg = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLWBBJDMX_YXJG"].ToString().Trim());

                                // An empty grade is stored as a single space, matching the
                                // isnull(..., ' ') in the insert. The remark step trims it back to
                                // empty.
                                dydjId = dydjId.Equals("") ? " " : dydjId;
                                bjSl = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLWBBJDMX_BJSL"].ToString().Trim());
                                tem_YZ = ds.Tables[0].Rows[i]["XLWBBJDMX_YZ"].ToString().Trim();
                                tem_YSCP = ds.Tables[0].Rows[i]["XLWBBJDMX_YSCP"].ToString().Trim();
                                tem_KHWLID = ds.Tables[0].Rows[i]["XLWBBJDMX_KHWLID"].ToString().Trim();
                                tem_FBH = ds.Tables[0].Rows[i]["XLWBBJDMX_FBH"].ToString().Trim();
                                tem_CPBJXJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLWBBJDMX_CPBJXJ"].ToString().Trim());
                                tem_BJJE_XJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLWBBJDMX_BJJEXJ"].ToString().Trim());
                                tem_YSCP = ds.Tables[0].Rows[i]["XLWBBJDMX_YSCP"].ToString().Trim();
                                zHCPML = ds.Tables[0].Rows[i]["XLWBBJDMX_ZHCPMLMC"].ToString().Trim();
                                cPML = ds.Tables[0].Rows[i]["XLWBBJDMX_CPMLMC"].ToString().Trim();
                                pwqdID = ds.Tables[0].Rows[i]["XLWBBJDMX_PWQDID"].ToString().Trim();
                                psqdWLMC = ds.Tables[0].Rows[i]["XLWBBJDMX_PWQDWLMC"].ToString().Trim();
                                pwqdMS = ds.Tables[0].Rows[i]["XLWBBJDMX_PWQDMS"].ToString().Trim();

                                // DZSC comes from the material join and defaults to "N" when no
                                // material row matched.
                                string sfdzsc = ds.Tables[0].Rows[i]["XLBZ_DZSC"].ToString().Trim();
                                if (string.IsNullOrEmpty(sfdzsc)) sfdzsc = "N";

                                sql.ParamByName("XLXSBJDMX_BJDID").Value = BJDID;
                                sql.ParamByName("XLXSBJDMX_XH").Value = tem_xh;
                                sql.ParamByName("XLXSBJDMX_XSSX").Value = tem_xssx;
                                sql.ParamByName("XLXSBJDMX_XLXHID").Value = xlxhId;
                                // The XD model and XD material columns start out equal to the
                                // imported model and material.
                                sql.ParamByName("XLXSBJDMX_XDXLXHID").Value = xlxhId;
                                sql.ParamByName("XLXSBJDMX_ZHCPMLMC").Value = zHCPML;
                                sql.ParamByName("XLXSBJDMX_CPMLMC").Value = cPML;
                                sql.ParamByName("XLXSBJDMX_PWQDID").Value = pwqdID;
                                sql.ParamByName("XLXSBJDMX_PWQDWLMC").Value = psqdWLMC;
                                sql.ParamByName("XLXSBJDMX_PWQDMS").Value = pwqdMS;
                                sql.ParamByName("XLXSBJDMX_XLGGID").Value = xlggId;
                                sql.ParamByName("XLXSBJDMX_XLBZID").Value = xlbzId;
                                sql.ParamByName("XLXSBJDMX_DYDJID").Value = dydjId;
                                sql.ParamByName("XLXSBJDMX_XDXLBZID").Value = xlbzId;
                                sql.ParamByName("XLXSBJDMX_JLDW").Value = jldw;
                                sql.ParamByName("XLXSBJDMX_CPBJXJ").Value = tem_CPBJXJ;
                                sql.ParamByName("XLXSBJDMX_BJJEXJ").Value = tem_BJJE_XJ;
                                sql.ParamByName("XLXSBJDMX_JMBGS").Value = ds.Tables[0].Rows[i]["XLWBBJDMX_JMBGS"].ToString().Trim();
                                sql.ParamByName("XLXSBJDMX_LSJGBBJ").Value = ds.Tables[0].Rows[i]["XLWBBJDMX_LSJGBBJ"].ToString().Trim();
                                if (xlysId.Equals(""))
                                {
                                    xlysId = defaultXlysId;
                                }
                                if (xlysId.Equals(""))
                                {
                                    xlysId = "BK";
                                }
                                sql.ParamByName("XLXSBJDMX_XLYSID").Value = xlysId;
                                // BJCPSD records whether the product name came from the import. It
                                // must be set before the empty name is replaced by the generated
                                // one below.
                                if (!bjcp.Equals(""))
                                {
                                    sql.ParamByName("XLXSBJDMX_BJCPSD").Value = "Y";
                                }
                                else
                                {
                                    sql.ParamByName("XLXSBJDMX_BJCPSD").Value = "N";
                                }
                                if (bjcp.Equals(""))
                                {
                                    bjcp = XLBJDUtils.GroupBJCPXX(xlxhId, xlggId, dydjId);
                                }
                                sql.ParamByName("XLXSBJDMX_BJCP").Value = bjcp;
                                sql.ParamByName("XLXSBJDMX_BJSL").Value = bjSl;
                                // Adjusted, cost and processing prices start at zero. The helpers
                                // run after the loop, so they work from these zero starting
                                // values.
                                sql.ParamByName("XLXSBJDMX_JGBBJ").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_TZQCPBJ").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_TZCPBJ").Value = 0;
                                // A nonzero imported price is stored and marked as set (BJSDBZ
                                // "Y"). A zero price is stored as 0 with BJSDBZ "N".
                                if (!cpBj.Equals(0))
                                {
                                    sql.ParamByName("XLXSBJDMX_CPBJ").Value = cpBj;
                                    sql.ParamByName("XLXSBJDMX_BJSDBZ").Value = "Y";
                                }
                                else
                                {
                                    sql.ParamByName("XLXSBJDMX_CPBJ").Value = 0d;
                                    sql.ParamByName("XLXSBJDMX_BJSDBZ").Value = "N";
                                }
                                // The page flags XSYXJ, XSYZ, XSYSCP, XSKHWLID and XSBH each
                                // decide whether an imported value is copied or blanked.
                                if (PageParam.GetRTrimString("XSYXJ") == "Y")
                                {
                                    sql.ParamByName("XLXSBJDMX_YXJG").Value = yxJg;
                                }
                                else
                                {
                                    sql.ParamByName("XLXSBJDMX_YXJG").Value = 0d;
                                }
                                sql.ParamByName("XLXSBJDMX_JGBJJ").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_CLCB").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_CLZL").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_BJDHQCLCB").Value = 0d;
                                // Amount is quantity times the stored price, rounded to 2 places.
                                // Example: 120 × 3.45678 = 414.8136, stored as 414.81. The
                                // pre-adjustment amount starts out identical.
                                sql.ParamByName("XLXSBJDMX_BJJE").Value = NumberUtils.RoundX(bjSl * Convert.ToDouble(sql.ParamByName("XLXSBJDMX_CPBJ").Value), 2);
                                sql.ParamByName("XLXSBJDMX_TZQBJJE").Value = NumberUtils.RoundX(bjSl * Convert.ToDouble(sql.ParamByName("XLXSBJDMX_CPBJ").Value), 2);
                                sql.ParamByName("XLXSBJDMX_JGBBJJCE").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_JGBBJJCL").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_CLCBJCL").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_JGBBJLJJCL").Value = 0d;
                                sql.ParamByName("XLXSBJDMX_WBBJDID").Value = ds.Tables[0].Rows[i]["XLWBBJDMX_WBBJDID"].ToString().Trim();
                                // DRHH is stored as a number parsed from the text read back from
                                // the staged row.
                                sql.ParamByName("XLXSBJDMX_DRHH").Value = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLWBBJDMX_DRHH"].ToString().Trim());
                                // WLID is always written blank, although the staged row's WLID is
                                // selected.
                                sql.ParamByName("XLXSBJDMX_WLID").Value = "";
                                // A blank WGCPBZ (isnull gives ' ', trimmed to empty) is stored as
                                // "N". The companion-row lookup treats only "Y" as true.
                                sql.ParamByName("XLXSBJDMX_WGCPBZ").Value = ds.Tables[0].Rows[i]["XLWBBJDMX_WGCPBZ"].ToString().Trim().Equals("") ? "N" : ds.Tables[0].Rows[i]["XLWBBJDMX_WGCPBZ"].ToString().Trim();
                                if (PageParam.GetRTrimString("XSYZ") == "Y")
                                {
                                    sql.ParamByName("XLXSBJDMX_YZ").Value = tem_YZ;
                                }
                                else
                                {
                                    sql.ParamByName("XLXSBJDMX_YZ").Value = "";
                                }
                                if (PageParam.GetRTrimString("XSYSCP") == "Y")
                                {
                                    sql.ParamByName("XLXSBJDMX_YSCP").Value = tem_YSCP;
                                }
                                else
                                {
                                    sql.ParamByName("XLXSBJDMX_YSCP").Value = "";
                                }
                                if (PageParam.GetRTrimString("XSKHWLID") == "Y")
                                {
                                    sql.ParamByName("XLXSBJDMX_KHWLID").Value = tem_KHWLID;
                                }
                                else
                                {
                                    sql.ParamByName("XLXSBJDMX_KHWLID").Value = "";
                                }
                                if (PageParam.GetRTrimString("XSBH") == "Y")
                                {
                                    sql.ParamByName("XLXSBJDMX_FBH").Value = tem_FBH;
                                }
                                else
                                {
                                    sql.ParamByName("XLXSBJDMX_FBH").Value = "";
                                }
                                string bjxd = ds.Tables[0].Rows[i]["XLWBBJDMX_XDBZ"].ToString().Trim();

                                string mrbz = ds.Tables[0].Rows[i]["XLWBBJDMX_BZ"].ToString().Trim();
                                // The remark is extended only when the quote configuration's
                                // MeasureConvertProduct is "Y" and the row's XDBZ is "Y".
                                if (xLXSBJPZXX.MeasureConvertProduct.Equals("Y") && bjxd.Equals("Y"))
                                {
                                    if (mrbz.Equals(""))
                                    {
                                        // Example: model "A", grade "0.6/1kV" and spec "3×4" give
                                        // "A-0.6/1kV 3×4". A blank grade gives "A- 3×4".
                                        mrbz = xlxhId.Trim() + "-" + dydjId.Trim() + " " + xlggId.Trim();
                                    }
                                    else
                                    {
                                        mrbz = mrbz + " " + xlxhId.Trim() + "-" + dydjId.Trim() + " " + xlggId.Trim();
                                    }
                                } 
                                sql.ParamByName("XLXSBJDMX_BZ").Value = mrbz;
                                sql.ParamByName("XLXSBJDMX_DZSC").Value = sfdzsc;
                                sql.ParamByName("XLXSBJDMX_WHR").Value = CurSession.UserName;
                                sql.ParamByName("XLXSBJDMX_WHRID").Value = CurSession.UserId;
                                // Server local time of this insert. Each row gets its own
                                // timestamp.
                                sql.ParamByName("XLXSBJDMX_WHSJ").Value = DateTime.Now;
                                db.ExecSQL(sql);
                                // The loop inserts one line per staged row, so this is true
                                // whenever the loop completes with at least one row.
                                isFust = true;
                            }

                            //导入动态合并ML数据
                            XLBJDUtils.UpdateXDXLBZID(db, sql, BJDID, "", CZHMX - 1, ref errMsg);

                            //同一材料，同一等级，同一规格的不同系列明细信息进行合并
                            XLBJDUtils.SyncSpecGroupsFromQuoteDetails(db, CurSession, BJDID, "", CZHMX - 1);

                            // Moves every staged table for this external document from sBJDID to
                            // BJDID. This happens before the later helper calls that are given
                            // BJDID and WBBJDID.
                            if (isFust)
                            {
                                sql.Clear();
                                sql.Add("update XLWBBJDML set XLWBBJDML_BJDID = :pBJDID where 1 = 1 and XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pSELBJDID ");
                                sql.ParamByName("pWBBJDID").Value = WBBJDID;
                                sql.ParamByName("pBJDID").Value = BJDID;
                                sql.ParamByName("pSELBJDID").Value = sBJDID;
                                db.ExecSQL(sql);

                                sql.Clear();
                                sql.Add("update XLWBBJDLM set XLWBBJDLM_BJDID = :pBJDID where 1 = 1 and XLWBBJDLM_WBBJDID=:pWBBJDID and XLWBBJDLM_BJDID=:pSELBJDID ");
                                sql.ParamByName("pWBBJDID").Value = WBBJDID;
                                sql.ParamByName("pBJDID").Value = BJDID;
                                sql.ParamByName("pSELBJDID").Value = sBJDID;
                                db.ExecSQL(sql);

                                sql.Clear();
                                sql.Add("update XLWBBJDNR set XLWBBJDNR_BJDID = :pBJDID where 1 = 1 and XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pSELBJDID ");
                                sql.ParamByName("pWBBJDID").Value = WBBJDID;
                                sql.ParamByName("pBJDID").Value = BJDID;
                                sql.ParamByName("pSELBJDID").Value = sBJDID;
                                db.ExecSQL(sql);

                                sql.Clear();
                                sql.Add("update XLWBBJDMX set XLWBBJDMX_BJDID = :pBJDID where 1 = 1 and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pSELBJDID ");
                                sql.ParamByName("pWBBJDID").Value = WBBJDID;
                                sql.ParamByName("pBJDID").Value = BJDID;
                                sql.ParamByName("pSELBJDID").Value = sBJDID;
                                db.ExecSQL(sql);

                                sql.Clear();
                                sql.Add("update XLWBBJDMXYZZ set XLWBBJDMXYZZ_BJDID = :pBJDID where 1 = 1 and XLWBBJDMXYZZ_WBBJDID=:pWBBJDID and XLWBBJDMXYZZ_BJDID=:pSELBJDID ");
                                sql.ParamByName("pWBBJDID").Value = WBBJDID;
                                sql.ParamByName("pBJDID").Value = BJDID;
                                sql.ParamByName("pSELBJDID").Value = sBJDID;
                                db.ExecSQL(sql);

                                // The raw option text is passed to the calculation helpers. It is
                                // clamped separately below only for UpdateBJDMX.
                                string 默认四舍五入位数 = GetOption(100860000, "BJU002");
                                // Unlike the two calls above, this one receives CZHMX itself, the
                                // first new XH, rather than CZHMX - 1.
                                XLBJDCalcUtils.CalcBJDMXAfterIns(db, sql, BJDID, CZHMX, 默认四舍五入位数, BJDTitle, GetOption(100860000, "BJU018"), CurSession.UserId, CurSession.UserName,
                                xLXSBJFL.SimplifiedReportUserId, ref errMsg);

                                // The adjustment copy and the recalculation chain run only when
                                // the lookup for BJDID returns at least one entry.
                                if (XLWBBJDUtils.GetWBBJDDRYZList(BJDID).Length > 0)
                                {
                                    XLWBBJDUtils.CopyWBBJDYZZToBJDYZZ0(db, sql, BJDID, WBBJDID, sBJDID);

                                    // The same default of 5 and the same 0..8 clamp as at the top,
                                    // without the category maximum. Example: "12" gives 8.
                                    int xSWS = string.IsNullOrEmpty(默认四舍五入位数) ? 5 : CMISproConvert.StrToInt(默认四舍五入位数);
                                    if (xSWS < 0)
                                        xSWS = 0;
                                    else if (xSWS > 8)
                                        xSWS = 8;

                                    XLBJDUtils.UpdateBJDMX(db, sql, BJFLID, BJDID, xSWS, XLBJDUtils.GetBJFLXX(BJFLID).QuoteBaseMaterialType, XLBJDUtils.GetBJFLXX(BJFLID).AccessoryMaterialType,
                                     XLBJDUtils.GetBJFLXX(BJFLID).ProductQuoteDecimals, "", CZHMX);

                                    // Auto-quote prices and JSJGS are updated after UpdateBJDMX,
                                    // and the quote header is updated last.
                                    XLBJDUtils.UpdateAutoQuotePrices(db, sql, BJDID, BJFLID, 默认四舍五入位数, "", CZHMX);
                                    XLBJDUtils.UpdateJSJGS(db, sql, BJDID, BJFLID, 默认四舍五入位数, "", CZHMX);

                                    XLBJDUtils.UpdateXLXSBJD(db, sql, BJDID, XLBJDUtils.GetBJFLXX(BJFLID).QuoteBaseMaterialType,
                                           XLBJDUtils.GetBJFLXX(BJFLID).AccessoryMaterialType,
                                           XLBJDUtils.GetBJFLXX(BJFLID).MinSubMaterialType,
                                           XLBJDUtils.GetBJFLXX(BJFLID).ProcessingFee, "", "",
                                           XLBJDUtils.GetBJFLXX(BJFLID).OutsourcedItemId,
                                           XLBJDUtils.GetBJFLXX(BJFLID).QuoteShippingFee);
                                }
                            }

                        }
                        // A non-empty errMsg from any helper becomes an exception, so the catch
                        // rolls back the whole import.
                        if (!string.IsNullOrEmpty(errMsg))
                            throw new Exception(errMsg);
                        db.CommitTrans();
                    }
                    catch (Exception ex)
                    {
                        // Rollback covers the deletes, inserts and table moves. The user sees the
                        // exception text and the dialog stays open.
                        db.RollbackTrans();
                        ShowMessage("导入出现异常情况：" + ex.Message);
                        return;
                    }
                }
                DialogOperationScript dialog = new DialogOperationScript(this);
                // Reached after a successful import, and also when no BJDID parameter was given.
                if (MLFZH.Equals("0"))
                {
                    //MLFZH=0，直接关闭当前明细界面
                    ShowMessage("导入成功!");
                    // Writes "CLOSE" into the owner-page control whose name arrives in the txtOpen
                    // parameter, then closes this dialog.
                    dialog.SetOwnerControlValue(PageParam.GetRTrimString("txtOpen"), "CLOSE");
                    dialog.CloseSelf();
                    dialog.Execute();
                }
                else
                { 
                    sql.Clear();
                    // Finds the staged document in the same MLFZH group with the next higher FSXH
                    // under this quote. Top 1 with order by FSXH picks the nearest one.
                    sql.Add("select top 1 XLWBBJDML_WBBJDID from XLWBBJDML where XLWBBJDML_MLFZH =:pMLFZH and XLWBBJDML_FSXH>:pFSXH and XLWBBJDML_BJDID=:pBJDID order by XLWBBJDML_FSXH ");
                    sql.ParamByName("pMLFZH").Value = CMISproConvert.StrToInt(MLFZH);
                    // GetFSXH supplies the current document's position, so the search starts after
                    // it.
                    sql.ParamByName("pFSXH").Value = GetFSXH(WBBJDID,MLFZH,PageParam.GetRTrimString("BJDID"));
                    sql.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
                    DataSet ds = db.OpenDataSet(sql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        string newwbbjdid = ds.Tables[0].Rows[0][0].ToString().Trim();
                        WBBJDID = newwbbjdid;
                        // The textbox gets the new external document ID before the reload calls
                        // that follow.
                        txtWBBJDID.Text = WBBJDID;

                        PretreatmentData(); 
                        btnBZDY_Click(null,null);

                        //重置搜索条件
                       
                        InitGrid(WBBJDID, sSELBJDID);
                        // The search filters and returned-ID fields are cleared so the next
                        // document opens unfiltered.
                        ModelCombo.SelectedValue="";
                        StandardCombo.SelectedValue="";
                        VoltageLevelCombo.SelectedValue="";
                        ColorCombo.SelectedValue="";
                        UnitCombo.SelectedValue="";
                        ResultFilterCombo.SelectedValue = "";
                        ProductNameBox.Text = "";
                        CatalogCodeBox.Text = "";
                        // Clearing the flag means the next import runs only after the flag is set
                        // to "Y" again.
                        txtCloseFlag.Value = "";
                        txtRetXLXHID.Value = "";
                        txtRetXLBZID.Value ="";
                        txtRetDYDJID.Value = "";
                        txtRetXLYSID.Value = "";

                        // The query and grid binding run after the filters are reset, and the bill
                        // and form areas are refreshed last.
                        Master_OnQuery();
                        GridDataBind();

                        BillAreaUpdate();
                        FormAreaUpdate();

                        ShowMessage("导入成功,并已自动打开下一份!");
                    }                    
                    else
                    {
                        // No later document exists in the group, so the dialog closes just as it
                        // does when MLFZH is "0".
                        ShowMessage("导入成功!");
                        dialog.SetOwnerControlValue(PageParam.GetRTrimString("txtOpen"), "CLOSE");
                        dialog.CloseSelf();
                        dialog.Execute();
                    }
                } 
            }
        }
    }
}
