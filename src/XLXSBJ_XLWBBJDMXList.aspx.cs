/*
 * Handles in-grid edits of imported bid-detail rows. QueryGrid_CalculateField gets the changed
 * field and its row and normalizes the edited value. For model, spec, flag or level edits it may
 * choose a new flag and level from candidate "flag*level" pairs, guided by quote configuration and
 * the page's price-list parameters. It returns Y/N lookup results to the grid as result pairs,
 * then writes the edited column, plus any derived columns, to XLWBBJDMX or to the extra-value
 * table XLWBBJDMXYZZ inside one transaction. The private helpers run parameterized queries against
 * the "DBERP" database, and ExistsRecordByParams is the shared existence test behind GetDydjBhg
 * and getCLQWSC.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.ASService;
using BraraRia.N_WORKFLOW.WFModel;
using BraraRia.N_WORKFLOW.WFService;
using BraraRia.N_WORKFLOW.Common;
using BraraRia.N_PUBLIC.Interface;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Web.UI;
using System.Linq;
using System.Web;
using BraraRia.N_PUBLIC.File;
using BraraRia.N_PUBLIC.Excel;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// 查询是否大样单价编号是否在大样单价表中
        /// </summary>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        private string GetDydjBhg(string sDYDJID)
        {
            // Starts as "N", so a blank level is never reported; "Y" means a nonblank level has no
            // matching row in XLDYDJB.
            string strReturn = "N";

            // Only a value with non-space characters is looked up; the caller in this page passes
            // a string that has already been trimmed and stripped of markers.
            if (!sDYDJID.Trim().Equals(""))
            {
                // isnull turns a null parameter into a single space, the form in which this page
                // writes blank ids back to the detail table.
                if (!ExistsRecordByParams(" select 1 from XLDYDJB WHERE XLDYDJB_DYDJID = isnull(:pDYDJID,' ') ", new Dictionary<string, string>() { { "pDYDJID", sDYDJID } }))
                    strReturn = "Y";
            }

            return strReturn;
        }

        /// <summary>
        /// 查询材料清单或价格表中是否缺少该产品
        /// </summary>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        private string getCLQWSC(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // "Y" means the model/spec/flag/level combination was not found in the applicable
            // list; the last check can reset it to "N".
            string strReturn = "N";
            // JGBID is the page's price-list id; GetJGFID maps the page's quote date (BJRQ) to a
            // further price-list id that may be empty.
            string sJGBID = PageParam.GetRTrimString("JGBID").Trim();
            string sJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));

            // One parameter set serves every query below; pJGBID is added only before the queries
            // that use it and is overwritten before the final one.
            Dictionary<string, string> dicParams = new Dictionary<string, string>();
            dicParams.Add("pXLXHID", sXLXHID);
            dicParams.Add("pXLGGID", sXLGGID);
            dicParams.Add("pXLBZID", sXLBZID);
            dicParams.Add("pDYDJID", sDYDJID);

            // When IsJGEJGB accepts the price-list id, the check runs against material-list rows
            // with WPID 'ZZZZ' instead of the price-list detail table.
            if (XLBJDUtils.IsJGEJGB(sJGBID))
            {
                if (!ExistsRecordByParams(@"select 1 from XLXSCLQD WHERE XLXSCLQD_WPID='ZZZZ' and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID and XLXSCLQD_XLBZID=isnull(:pXLBZID,' ') and XLXSCLQD_DYDJID=isnull(:pDYDJID,' ')", dicParams))
                    strReturn = "Y";
            }
            else
            {
                // An empty result from GetJGCIDS falls back to checking the page's own JGBID;
                // otherwise the returned id string replaces it.
                string sJGCIDS = GetJGCIDS(sJGBID, "JGB");//获取得价格保全部上级 如：：上海；广东

                // Example: JGCIDS "" with JGBID "P1" checks rows whose XLXSJGBMX_JGBID is P1.
                if (sJGCIDS.Equals(""))
                {
                    dicParams["pJGBID"] = sJGBID;
                    if (!ExistsRecordByParams(@"select 1 from XLXSJGBMX WHERE XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID = :pXLGGID and XLXSJGBMX_XLBZID=isnull(:pXLBZID,' ') and XLXSJGBMX_DYDJID=isnull(:pDYDJID,' ')", dicParams))
                        strReturn = "Y";
                }
                else
                {
                    // The price-list condition is built by GetWhereEqual from the id string and
                    // concatenated into the SQL text, while the four product ids stay bound
                    // parameters.
                    if (!ExistsRecordByParams("select 1 from XLXSJGBMX WHERE " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS) + " and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID = :pXLGGID and XLXSJGBMX_XLBZID=isnull(:pXLBZID,' ') and XLXSJGBMX_DYDJID=isnull(:pDYDJID,' ')", dicParams))
                        strReturn = "Y";
                }
            }

            //查询项目是不是在非生产项目表里，如果存在不判断
            if (!sJGFID.Equals(""))
            {
                // The date price list is checked last, so its result overrides the decision made
                // above.
                dicParams["pJGBID"] = sJGFID;
                // Only a match resets the result to "N"; a miss keeps the earlier value. For
                // example, a product missing from the main list but present in the date list ends
                // as "N".
                if (ExistsRecordByParams(@"select 1 from XLXSJGBMX WHERE XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID = :pXLGGID and XLXSJGBMX_XLBZID=isnull(:pXLBZID,' ') and XLXSJGBMX_DYDJID=isnull(:pDYDJID,' ')", dicParams))
                    strReturn = "N";
            }

            return strReturn;
        }

        /// <summary>
        /// 按参数查询记录是否存在
        /// </summary>
        /// <param name="sSQL"></param>
        /// <param name="dicParams"></param>
        /// <returns></returns>
        private static bool ExistsRecordByParams(string sSQL, Dictionary<string, string> dicParams)
        {
            // Each call gets the DBERP database and builds a fresh statement, so no parameters
            // carry over between calls.
            TDatabase Dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLDberp = new SqlBuilder(Dberp);
            SQLDberp.Clear();
            SQLDberp.Add(sSQL);
            // Binds every dictionary entry by name; a null value is sent as "" rather than as
            // null.
            foreach (KeyValuePair<string, string> kvParam in dicParams)
            {
                SQLDberp.ParamByName(kvParam.Key).Value = kvParam.Value ?? "";
            }
            DataSet dsTemp = Dberp.OpenDataSet(SQLDberp);
            // True only when a result table exists and has at least one row; the selected values
            // themselves are ignored.
            return dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 判断是否为有效的字段名（字母、数字、下划线，且不以数字开头）
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        private static bool IsColumnName(string sName)
        {
            // Null, empty, or digit-first names fail at once, e.g. "1ABC" is false while
            // "XLWBBJDMX_XLBZID" is true.
            if (string.IsNullOrEmpty(sName) || char.IsDigit(sName[0]))
                return false;
            foreach (char c in sName)
            {
                // Explicit ASCII ranges are used, so non-ASCII letters, spaces, dots, quotes or
                // parentheses all make it return false.
                if (!(c == '_' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 获取XLXSCLQD或XLXSJGBMX中的指定字段信息
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sZD"></param>
        /// <param name="sLY"></param>
        /// <returns></returns>
        private List<string> GetBjcpValues(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sJGBID, string sZD, string sLY)
        {
            // Collects distinct, trimmed values of one column from the table named by sLY,
            // filtered by whichever of the four ids are nonempty.
            List<string> lsReturn = new List<string>();
            lsReturn.Clear();

            TDatabase Dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLDberp = new SqlBuilder(Dberp);
            SQLDberp.Clear();
            // Begins as an empty DataSet with no tables, so an sLY other than the two table names
            // falls through to an empty list.
            DataSet dsTemp = new DataSet();
            if (sLY.Equals("XLXSCLQD"))
            {
                SQLDberp.Clear();
                // sZD is the column suffix joined to the table prefix, e.g. sZD "XLBZID" selects
                // XLXSCLQD_XLBZID; it goes into the SQL text, not into a parameter.
                SQLDberp.Add(" select distinct XLXSCLQD_" + sZD + " ");
                SQLDberp.Add(" from XLXSCLQD ");
                SQLDberp.Add(" where 1=1 and XLXSCLQD_WPID = 'ZZZZ' ");
                // Each nonempty id adds one equality filter, and an empty id leaves that column
                // unfiltered.
                if (!sXLXHID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSCLQD_XLXHID=:pXLXHID ");
                    SQLDberp.ParamByName("pXLXHID").Value = sXLXHID.Equals("") ? " " : sXLXHID;
                }
                if (!sXLGGID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSCLQD_XLGGID = :pXLGGID ");
                    SQLDberp.ParamByName("pXLGGID").Value = sXLGGID.Equals("") ? " " : sXLGGID;
                }
                if (!sXLBZID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSCLQD_XLBZID=:pXLBZID ");
                    SQLDberp.ParamByName("pXLBZID").Value = sXLBZID.Equals("") ? " " : sXLBZID;
                }
                if (!sDYDJID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSCLQD_DYDJID=:pDYDJID ");
                    SQLDberp.ParamByName("pDYDJID").Value = sDYDJID.Equals("") ? " " : sDYDJID;
                }

                // With all four ids empty, this false condition makes the query return no rows
                // instead of every 'ZZZZ' row.
                if (sXLXHID.Equals("") && sXLGGID.Equals("") && sXLBZID.Equals("") && sDYDJID.Equals(""))
                {
                    SQLDberp.Add("    and  1<> 1 ");
                }

                dsTemp = Dberp.OpenDataSet(SQLDberp);
            }
            else if (sLY.Equals("XLXSJGBMX"))
            {
                SQLDberp.Clear();
                SQLDberp.Add(" select distinct XLXSJGBMX_" + sZD + " ");
                SQLDberp.Add(" from XLXSJGBMX ");
                // In this branch the price-list filter is always present and is built by
                // GetWhereEqual from sJGBID.
                SQLDberp.Add(" where 1=1 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                if (!sXLXHID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSJGBMX_XLXHID=:pXLXHID ");
                    SQLDberp.ParamByName("pXLXHID").Value = sXLXHID.Equals("") ? " " : sXLXHID;
                }
                if (!sXLGGID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSJGBMX_XLGGID = :pXLGGID ");
                    SQLDberp.ParamByName("pXLGGID").Value = sXLGGID.Equals("") ? " " : sXLGGID;
                }
                if (!sXLBZID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSJGBMX_XLBZID=:pXLBZID ");
                    SQLDberp.ParamByName("pXLBZID").Value = sXLBZID.Equals("") ? " " : sXLBZID;
                }
                if (!sDYDJID.Equals(""))
                {
                    SQLDberp.Add(" and XLXSJGBMX_DYDJID=:pDYDJID ");
                    SQLDberp.ParamByName("pDYDJID").Value = sDYDJID.Equals("") ? " " : sDYDJID;
                }

                // As above, all-empty ids yield no rows rather than the whole price list.
                if (sXLXHID.Equals("") && sXLGGID.Equals("") && sXLBZID.Equals("") && sDYDJID.Equals(""))
                {
                    SQLDberp.Add("    and  1<> 1 ");
                }

                dsTemp = Dberp.OpenDataSet(SQLDberp);
            }

            // A missing or empty result leaves the list empty rather than failing.
            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsTemp.Tables[0].Rows.Count; i++)
                {
                    // Values are trimmed before the duplicate test, so "A " and "A" become one
                    // entry; list order follows the result rows.
                    if (!lsReturn.Contains(dsTemp.Tables[0].Rows[i][0].ToString().Trim()))
                    {
                        lsReturn.Add(dsTemp.Tables[0].Rows[i][0].ToString().Trim());
                    }
                }
            }

            return lsReturn;
        }

        /// <summary>
        /// 通过报价分类获取：芯线关系页面引流线；超薄对数配置；光线关系页面引流线；包安装费关系引流线
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        private   Dictionary<string, string> GetBJFLXX(string sBJFLID)
        {

            // Reads the four settings of one quote category in a single query.
            TDatabase Dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLDberp = new SqlBuilder(Dberp);
            SQLDberp.Clear();
            SQLDberp.Add(" select XLXSBJFL_BJCPFZJS,XLXSBJFL_XHABJCSDP,XLXSBJFL_XHGGYMHJS,XLXSBJFL_BABZFGDY from XLXSBJFL where XLXSBJFL_BJFLID = :pBJFLID ");
            // The category id is trimmed before binding, so padded page values still match.
            SQLDberp.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            DataSet dsTempBJFL = Dberp.OpenDataSet(SQLDberp);
            string sXHGGYMHJS = "";
            string sXHABJCSDP = "";
            string sBJCPFZJS = "";
            string sBABZFGDY = "";
            string sYZZJSMS = "";
            // With no matching category all four values stay "", so callers get empty strings
            // rather than missing keys.
            if (dsTempBJFL.Tables[0].Rows.Count > 0)
            {
                sXHGGYMHJS = dsTempBJFL.Tables[0].Rows[0]["XLXSBJFL_XHGGYMHJS"].ToString().Trim();
                sXHABJCSDP = dsTempBJFL.Tables[0].Rows[0]["XLXSBJFL_XHABJCSDP"].ToString().Trim();
                sBJCPFZJS = dsTempBJFL.Tables[0].Rows[0]["XLXSBJFL_BJCPFZJS"].ToString().Trim();
                sBABZFGDY = dsTempBJFL.Tables[0].Rows[0]["XLXSBJFL_BABZFGDY"].ToString().Trim();
            }

            // Keys drop the XLXSBJFL_ prefix; QueryGrid_CalculateField reads BJCPFZJS and BABZFGDY
            // from this dictionary.
            return new Dictionary<string, string>() { { "XHGGYMHJS", sXHGGYMHJS }, { "XHABJCSDP", sXHABJCSDP }, { "BJCPFZJS", sBJCPFZJS }, { "BABZFGDY", sBABZFGDY } };

        }

        /// <summary>
        /// 获取型号规格对应的标志及电压等级
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sBJCPFZJS"></param>
        /// <param name="sJGBIDS"></param>
        /// <returns></returns>
        private void GetXLBZID_DYDJID(string sXLXHID, string sXLGGID, Dictionary<string, string> dicXLXX, string sBJCPFZJS, string sJGBIDS)
        {
            // Forwards to XLBJDInfo with two empty strings and true as the extra arguments;
            // QueryGrid_CalculateField reads the filled dictionary by keys "0", "1", … with
            // "flag*level" values.
            XLBJDInfo.GetXLBZID_DYDJID(sXLXHID, sXLGGID, dicXLXX, sBJCPFZJS, sJGBIDS, "", "", true);

        }

        private string GetBzInfo(string sXLBZID)
        {
            // Formats a flag id for the grid cell.
            TDatabase Dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLDberp = new SqlBuilder(Dberp);
            SQLDberp.Clear();
            // Returns "id|name" with both parts right-trimmed, the same shape the edit handler
            // later splits on '|'.
            SQLDberp.Add(" select rtrim(XLBZ_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC) as XLBZ_XLBZID from XLBZ where XLBZ_XLBZID= :pXLBZID  ");
            SQLDberp.ParamByName("pXLBZID").Value = sXLBZID;
            DataSet dsTemp = Dberp.OpenDataSet(SQLDberp);
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                // Only the first row is used.
                return dsTemp.Tables[0].Rows[0][0].ToString().Trim();
            }

            // An unknown flag id gives "", which clears the grid cell.
            return "";
        }

        /// <summary>
        /// 按物料编码对应关系获取未填型号规格的明细
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sWBBJDID"></param>
        /// <param name="sSELBJDID"></param>
        /// <param name="ds"></param>
        public static void GetGwwlDetails(TDatabase dberp, SqlBuilder SQL, string sWBBJDID,string sSELBJDID, ref DataSet ds)
        {
            // Clears the caller's builder first, then builds one query in it.
            SQL.Clear();
            // Mapped columns are aliased to XLWBBJDMX names, so each result row has the shape of a
            // detail row carrying the mapped model, spec, flag and level.
            SQL.Add(" select XLWBBJDMX_DRHH,XLXSBJGWWL_XLXHID as XLWBBJDMX_XLXHID,XLXSBJGWWL_XLGGID as XLWBBJDMX_XLGGID, ");
            SQL.Add(" XLXSBJGWWL_XLBZID as XLWBBJDMX_XLBZID,XLXSBJGWWL_DYDJID as XLWBBJDMX_DYDJID, ");
            // A blank mapped color is reported as 'BK'.
            SQL.Add(" case when isnull(XLXSBJGWWL_XLYSID,' ') = ' ' then 'BK' else XLXSBJGWWL_XLYSID end as XLWBBJDMX_XLYSID ");
            SQL.Add(" from XLWBBJDMX");
            // Although this is a left join, the condition below that requires a mapped model and
            // spec keeps only rows that found a mapping.
            SQL.Add(" left join XLXSBJGWWL on XLXSBJGWWL_GWWLBM = XLWBBJDMX_GWWLBM ");
            // Limits the result to one external bid and one bid.
            SQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
            SQL.Add(" and isnull(XLWBBJDMX_XLXHID,' ') = ' ' and isnull(XLWBBJDMX_XLGGID,' ') = ' ' ");//没有规格
            SQL.Add(" and isnull(XLXSBJGWWL_XLXHID,' ') <> ' ' and isnull(XLXSBJGWWL_XLGGID,' ') <> ' ' ");//有对应的规格
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            // ds is replaced by the new result; whatever the caller passed in is not read.
            ds = dberp.OpenDataSet(SQL);
        }

        /// <summary>
        /// 其他数据取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void QueryGrid_CalculateField(object sender, CalculateFieldEventArgs e)
        {
            // Edits to the row-number column do nothing; for every other field the row number
            // identifies the detail row to write.
            if (e.EventFieldName != "XLWBBJDMX_DRHH")
            {
                string sDRHH = e.RowData["XLWBBJDMX_DRHH"].ToString().Trim();
                // The edited column name is later placed into the update statement as text, which
                // is why IsColumnName checks it before any write.
                string sCHANGE_FIELD = e.EventFieldName.ToString().Trim();

                string sLMZ = "";
                // Flag, unit and color cells hold "id|name", and only the id is stored, e.g.
                // "A1|Name" becomes "A1".
                if (sCHANGE_FIELD.Equals("XLWBBJDMX_XLBZID") || sCHANGE_FIELD.Equals("XLWBBJDMX_JLDW") || sCHANGE_FIELD.Equals("XLWBBJDMX_XLYSID"))
                {
                    sLMZ = e.RowData[sCHANGE_FIELD].Trim().Split('|')[0];
                }
                else if (sCHANGE_FIELD.Equals("XLWBBJDMX_DYDJID") || sCHANGE_FIELD.Equals("XLWBBJDMX_XLXHID") || sCHANGE_FIELD.Equals("XLWBBJDMX_XLGGID"))
                {
                    // Model, spec and level cells may carry "(*)" or "(**)" markers, which are
                    // removed, e.g. "X1(*)" becomes "X1".
                    sLMZ = e.RowData[sCHANGE_FIELD].Trim().Replace("(*)", "").Replace("(**)","");
                }
                else
                {
                    // Any other column is stored as typed, trimmed.
                    sLMZ = e.RowData[sCHANGE_FIELD].Trim();
                }

                string sXLXHID = "";
                string sXLGGID = "";
                string sXLBZID = "";
                string sDYDJID = "";


                // These flags decide which extra columns the detail update sets alongside the
                // edited one.
                bool bXLBZCHANGE = false;
                bool bDYDJCHANGE = false;
                bool bXDBZCHANGE = false;

                // An edit to model, spec or level sets the row's XDBZ to "Y", both in the grid and
                // in the update below.
                if (e.EventFieldName.Equals("XLWBBJDMX_XLXHID") || e.EventFieldName.Equals("XLWBBJDMX_XLGGID") || e.EventFieldName.Equals("XLWBBJDMX_DYDJID"))
                {
                    e.ResultPairs.Add("XLWBBJDMX_XDBZ", "Y");
                    bXDBZCHANGE = true;
                }

                // For these four fields the row's current values are read with markers removed;
                // they are the working values that may be replaced below and are written back when
                // their change flags are set.
                if (e.EventFieldName.Equals("XLWBBJDMX_XLXHID") || e.EventFieldName.Equals("XLWBBJDMX_XLGGID") || e.EventFieldName.Equals("XLWBBJDMX_XLBZID") || e.EventFieldName.Equals("XLWBBJDMX_DYDJID"))
                {
                    sXLXHID = e.RowData["XLWBBJDMX_XLXHID"].ToString().Trim().Replace("(*)", "").Replace("(**)", "");
                    sXLGGID = e.RowData["XLWBBJDMX_XLGGID"].ToString().Trim().Replace("(*)", "").Replace("(**)", "");
                    sXLBZID = e.RowData["XLWBBJDMX_XLBZID"].ToString().Trim().Split('|')[0].Trim().Replace("(*)", "").Replace("(**)", "");
                    sDYDJID = e.RowData["XLWBBJDMX_DYDJID"].ToString().Trim().Replace("(*)", "").Replace("(**)", "");

                    // Candidate flag/level selection runs only when this configuration enables it;
                    // otherwise the four values are only checked, never changed.
                    QuoteSettings xLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860043);
                    if (xLXSBJPZXX.EnableQuoteProductBranchCalc == "Y")
                    {
                        //获取指定参数
                        string sJGBIDS = PageParam.GetRTrimString("JGBID") + "," + PageParam.GetRTrimString("JGCIDS");
                        // Joins the page price list, JGCIDS and the date price list. "P1" and ""
                        // give "P1," trimmed to "P1", and a date list "F1" makes it "P1,F1"; with
                        // both page values empty, the date list alone is used.
                        sJGBIDS = sJGBIDS.TrimEnd(',');
                        string sXCJBJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));
                        if(!sXCJBJGFID.Equals(""))
                        {
                            if (!sJGBIDS.Equals(""))
                            {
                                sJGBIDS = sJGBIDS + "," + sXCJBJGFID;
                            }
                            else
                            {
                                sJGBIDS = sXCJBJGFID;
                            }
                        }


                        // Category settings come from the page's BJFLID; BJCPFZJS feeds the
                        // candidate lookup and BABZFGDY gates the flag branch.
                        Dictionary<string, string> dicBJFL = GetBJFLXX(PageParam.GetRTrimString("BJFLID"));
                        string sBJCPFZJS = dicBJFL["BJCPFZJS"];
                        string sBABZFGDY = dicBJFL["BABZFGDY"];

                        string sMRXLBZID = "";
                        string sMRDYDJ = "";
                        // The default flag and default level come from a second configuration; the
                        // code acts only on the values "FirstBZ" and "minDY".
                        QuoteSettings xLXSBJPZXX1 = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                        if (!string.IsNullOrEmpty(xLXSBJPZXX1.DefaultSeriesFlagId)) sMRXLBZID = xLXSBJPZXX1.DefaultSeriesFlagId;
                        if (!string.IsNullOrEmpty(xLXSBJPZXX1.DefaultQuoteLevel)) sMRDYDJ = xLXSBJPZXX1.DefaultQuoteLevel;

                        // Model or spec edit: candidates are fetched only when both are filled and
                        // option BJU028 is not "Y".
                        if (e.EventFieldName.Equals("XLWBBJDMX_XLXHID") || e.EventFieldName.Equals("XLWBBJDMX_XLGGID"))
                        {
                            if (!sXLXHID.Equals("") && !sXLGGID.Equals(""))
                            {
                                if (GetOption(100860043, "BJU028") != "Y")
                                {
                                    Dictionary<string, string> dicXLXX = new Dictionary<string, string>();
                                    dicXLXX.Clear();
                                    GetXLBZID_DYDJID(sXLXHID, sXLGGID, dicXLXX, sBJCPFZJS, sJGBIDS);
                                    // No candidate: flag and level are cleared in both the grid
                                    // and the database.
                                    if (dicXLXX.Count == 0)
                                    {
                                        sXLBZID = "";
                                        sDYDJID = "";

                                        e.ResultPairs.Add("XLWBBJDMX_XLBZID", "");
                                        e.ResultPairs.Add("XLWBBJDMX_DYDJID", "");
                                        bXLBZCHANGE = true;
                                        bDYDJCHANGE = true;
                                    }
                                    else if (dicXLXX.Count == 1)
                                    {
                                        // Exactly one candidate: its "flag*level" is split, e.g.
                                        // "B2*L3" gives flag B2 and level L3; the grid receives
                                        // the flag as "id|name" from GetBzInfo.
                                        sXLBZID = dicXLXX["0"].ToString().Split('*')[0];
                                        sDYDJID = dicXLXX["0"].ToString().Split('*')[1];
                                        e.ResultPairs.Add("XLWBBJDMX_XLBZID", GetBzInfo(sXLBZID));
                                        e.ResultPairs.Add("XLWBBJDMX_DYDJID", sDYDJID);
                                        bXLBZCHANGE = true;
                                        bDYDJCHANGE = true;
                                    }
                                    else if (dicXLXX.Count > 1)
                                    {
                                        // Several candidates with "FirstBZ": keep the row's flag
                                        // if some candidate has it, otherwise take the flag of
                                        // entry "0"; sDYDJ is the level paired with the chosen
                                        // flag.
                                        if (sMRXLBZID.Equals("FirstBZ"))
                                        {
                                            bool bXLBZEXIST = false;
                                            string sDYDJ = "";
                                            for (int i = 0; i < dicXLXX.Count; i++)
                                            {
                                                // Entries are read by the string keys "0" to
                                                // Count-1, so a gap in the numbering would throw
                                                // KeyNotFoundException.
                                                if (dicXLXX[i.ToString().Trim()].ToString().Split('*')[0].Trim().Equals(sXLBZID))
                                                {
                                                    bXLBZEXIST = true;
                                                    sDYDJ = dicXLXX[i.ToString().Trim()].ToString().Split('*')[1];

                                                    break;
                                                }
                                            }

                                            if (!bXLBZEXIST)
                                            {
                                                sXLBZID = dicXLXX["0"].ToString().Split('*')[0];
                                                sDYDJ = dicXLXX["0"].ToString().Split('*')[1];
                                                e.ResultPairs.Add("XLWBBJDMX_XLBZID", GetBzInfo(sXLBZID));
                                                bXLBZCHANGE = true;
                                            }

                                            // Tests whether every candidate with the chosen flag
                                            // has sDYDJ as its level; e.g. B2*L1 and B2*L3 make it
                                            // false.
                                            bool bExistEqual = true;
                                            string sExistValue = "";
                                            for (int i = 0; i < dicXLXX.Count; i++)
                                            {
                                                sExistValue = dicXLXX[i.ToString().Trim()].ToString().Trim();
                                                if (sExistValue.Split('*')[0].Equals(sXLBZID))
                                                {
                                                    if (!sExistValue.Split('*')[1].Equals(sDYDJ))
                                                    {
                                                        bExistEqual = false;
                                                    }
                                                }
                                            }

                                            // Levels differ: the row keeps its level if it is one
                                            // of them; otherwise "minDY" takes sDYDJ and any other
                                            // setting clears the level.
                                            if (!bExistEqual)
                                            {
                                                bool bExist = false;
                                                for (int i = 0; i < dicXLXX.Count; i++)
                                                {
                                                    sExistValue = dicXLXX[i.ToString().Trim()].ToString().Trim();
                                                    if (sExistValue.Split('*')[0].Equals(sXLBZID))
                                                    {
                                                        if (sExistValue.Split('*')[1].Equals(sDYDJID))
                                                        {
                                                            bExist = true;
                                                        }
                                                    }
                                                }

                                                if (!bExist)
                                                {
                                                    if (sMRDYDJ.Equals("minDY"))
                                                    {
                                                        sDYDJID = sDYDJ;
                                                        e.ResultPairs.Add("XLWBBJDMX_DYDJID", sDYDJID);
                                                        bDYDJCHANGE = true;
                                                    }
                                                    else
                                                    {
                                                        sDYDJID = "";
                                                        e.ResultPairs.Add("XLWBBJDMX_DYDJID", "");
                                                        bDYDJCHANGE = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Every candidate with this flag shares one level,
                                                // so that level is written whatever the row held.
                                                sDYDJID = sDYDJ;
                                                e.ResultPairs.Add("XLWBBJDMX_DYDJID", sDYDJID);
                                                bDYDJCHANGE = true;
                                            }
                                        }
                                        else if (sMRDYDJ.Equals("minDY") && !sXLBZID.Equals(""))
                                        {
                                            // The fallback level comes from entry "0", whatever
                                            // flag that entry has.
                                            string sDYDJ = dicXLXX["0"].ToString().Split('*')[1];

                                            string sExistValue = "";
                                            bool bExistEqual = false;
                                            for (int i = 0; i < dicXLXX.Count; i++)
                                            {
                                                sExistValue = dicXLXX[i.ToString().Trim()].ToString().Trim();
                                                if (sExistValue.Split('*')[0].Equals(sXLBZID))
                                                {
                                                    if (sExistValue.Split('*')[1].Equals(sDYDJID))
                                                    {
                                                        bExistEqual = true;
                                                    }

                                                }
                                            }

                                            // If no candidate pairs the current flag with the
                                            // current level, the fallback is used; e.g. row B2*L9
                                            // with candidates "0"=A1*L1 and "1"=B2*L3 gets L1.
                                            if (!bExistEqual)
                                            {
                                                sDYDJID = sDYDJ;
                                                e.ResultPairs.Add("XLWBBJDMX_DYDJID", sDYDJID);
                                                bDYDJCHANGE = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (e.EventFieldName.Equals("XLWBBJDMX_XLBZID"))
                        {
                            // Flag edit: nothing is re-derived when BABZFGDY is "Y" and the row
                            // already has a level.
                            if (!((sBABZFGDY.Equals("Y")) && (!sDYDJID.Trim().Equals(""))))
                            {
                                    // Candidates depend on model and spec, so both must be filled
                                    // before the new flag can be checked.
                                    if (!sXLXHID.Equals("") && !sXLGGID.Equals(""))
                                    {
                                        Dictionary<string, string> dicXLXX = new Dictionary<string, string>();
                                        dicXLXX.Clear();
                                        GetXLBZID_DYDJID(sXLXHID, sXLGGID, dicXLXX, sBJCPFZJS, sJGBIDS);

                                        // sDYDJ takes the level of the first candidate with the
                                        // new flag, and bExistEqual turns false if another
                                        // candidate with that flag has a different level.
                                        string sDYDJ = "";
                                        bool bExistEqual = true;
                                        string sExistValue = "";
                                        for (int i = 0; i < dicXLXX.Count; i++)
                                        {
                                            sExistValue = dicXLXX[i.ToString().Trim()].ToString().Trim();
                                            if (sExistValue.Split('*')[0].Equals(sXLBZID))
                                            {
                                                if (sDYDJ.Equals(""))
                                                {
                                                    sDYDJ = sExistValue.Split('*')[1];
                                                }
                                                if (!sExistValue.Split('*')[1].Equals(sDYDJ))
                                                {
                                                    bExistEqual = false;
                                                }
                                            }
                                        }

                                        // Levels differ: the current level survives only if it is
                                        // paired with the new flag.
                                        if (!bExistEqual)
                                        {
                                            bool bExist = false;
                                            for (int i = 0; i < dicXLXX.Count; i++)
                                            {
                                                sExistValue = dicXLXX[i.ToString().Trim()].ToString().Trim();
                                                if (sExistValue.Split('*')[0].Equals(sXLBZID))
                                                {
                                                    if (sExistValue.Split('*')[1].Equals(sDYDJID))
                                                    {
                                                        bExist = true;
                                                    }
                                                }
                                            }

                                            if (!bExist)
                                            {
                                                // "minDY" takes the first matching level; any other
                                                // setting clears the level.
                                                if (sMRDYDJ.Equals("minDY"))
                                                {
                                                    sDYDJID = sDYDJ;
                                                    if (sDYDJID.Equals(""))
                                                    {
                                                        e.ResultPairs.Add("XLWBBJDMX_DYDJID", "");
                                                        bDYDJCHANGE = true;
                                                    }
                                                    else
                                                    {
                                                        e.ResultPairs.Add("XLWBBJDMX_DYDJID", sDYDJID);
                                                        bDYDJCHANGE = true;
                                                    }
                                                }
                                                else
                                                {
                                                    sDYDJID = "";
                                                    e.ResultPairs.Add("XLWBBJDMX_DYDJID", "");
                                                    bDYDJCHANGE = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No candidate with the new flag leaves sDYDJ "" and
                                            // bExistEqual true, so the level is cleared; otherwise
                                            // the single shared level is written.
                                            sDYDJID = sDYDJ;
                                            if (sDYDJID.Equals(""))
                                            {
                                                e.ResultPairs.Add("XLWBBJDMX_DYDJID", "");
                                                bDYDJCHANGE = true;
                                            }
                                            else
                                            {
                                                e.ResultPairs.Add("XLWBBJDMX_DYDJID", sDYDJID);
                                                bDYDJCHANGE = true;
                                            }
                                        }
                                    }
                            }
                        }
                    }

                    // XHBHG and GGBHG are computed only for the field that was edited.
                    if (e.EventFieldName.Equals("XLWBBJDMX_XLXHID"))
                    {
                        string sXHBHG = getXHBHG(sXLXHID);
                        e.ResultPairs.Add("XHBHG", sXHBHG);
                    }

                    if (e.EventFieldName.Equals("XLWBBJDMX_XLGGID"))
                    {
                        string sGGBHG = getGGBHG(sXLGGID);
                        e.ResultPairs.Add("GGBHG", sGGBHG);
                    }

                    // The level check also runs when the level changed as a side effect of a
                    // model, spec or flag edit, so the grid gets a result for the new level.
                    if (e.EventFieldName.Equals("XLWBBJDMX_DYDJID") || bDYDJCHANGE)
                    {
                        string sDYDJBHG = GetDydjBhg(sDYDJID);
                        e.ResultPairs.Add("DYDJBHG", sDYDJBHG);
                    }

                    // The list/price check runs for each of the four fields and uses the possibly
                    // updated flag and level.
                    string sCLQWSC = getCLQWSC(sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    e.ResultPairs.Add("CLQWSC", sCLQWSC);
                }

                // Decides whether the edited column belongs to the extra-value table rather than
                // the detail table.
                bool bYZZ = XLWBBJDUtils.IsWBBJDMXYZZField(sCHANGE_FIELD);

                // This guard runs after result pairs have been added, so on failure those pairs
                // remain in e.ResultPairs but nothing is written.
                if (!IsColumnName(sCHANGE_FIELD))
                {
                    ShowMessage("操作不成功，请重新打开该页面！");
                    return;
                }

                TDatabase Dberp = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQLDberp = new SqlBuilder(Dberp);
                try
                {
                    // Every write below commits together, or is rolled back in the catch.
                    Dberp.BeginTrans();
                    if (bYZZ)
                    {
                        // Extra values are stored as numbers: the edited text goes through
                        // StrToFloat before binding.
                        SQLDberp.Add("update XLWBBJDMXYZZ set " + sCHANGE_FIELD + " = :pYZZ ");
                        SQLDberp.Add(" WHERE 1 = 1 ");
                        SQLDberp.Add(" and XLWBBJDMXYZZ_WBBJDID=:XLWBBJDMX_WBBJDID and XLWBBJDMXYZZ_BJDID=:XLWBBJDMX_BJDID and XLWBBJDMXYZZ_DRHH=:XLWBBJDMX_DRHH ");
                        SQLDberp.ParamByName("pYZZ").Value = CMISproConvert.StrToFloat(sLMZ);
                        SQLDberp.ParamByName("XLWBBJDMX_WBBJDID").Value = e.MasterDataSet["txtWBBJDID"].Trim();
                        SQLDberp.ParamByName("XLWBBJDMX_BJDID").Value = this.sSELBJDID;
                        SQLDberp.ParamByName("XLWBBJDMX_DRHH").Value = sDRHH;
                        Dberp.ExecSQL(SQLDberp);

                        // The update changes nothing when the row has no extra-value record yet,
                        // so existence is checked next and a full record is inserted if it is
                        // missing.
                        SQLDberp.Clear();
                        SQLDberp.Add("select 1 as CNT from XLWBBJDMXYZZ ");
                        SQLDberp.Add(" where XLWBBJDMXYZZ_WBBJDID=:XLWBBJDMX_WBBJDID and XLWBBJDMXYZZ_BJDID=:XLWBBJDMX_BJDID and XLWBBJDMXYZZ_DRHH=:XLWBBJDMX_DRHH ");
                        SQLDberp.ParamByName("XLWBBJDMX_WBBJDID").Value = e.MasterDataSet["txtWBBJDID"].Trim();
                        SQLDberp.ParamByName("XLWBBJDMX_BJDID").Value = this.sSELBJDID;
                        SQLDberp.ParamByName("XLWBBJDMX_DRHH").Value = sDRHH;
                        DataSet ds = Dberp.OpenDataSet(SQLDberp);
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            SQLDberp.Clear();
                            SQLDberp.Add("insert into XLWBBJDMXYZZ(XLWBBJDMXYZZ_WBBJDID,XLWBBJDMXYZZ_DRHH,XLWBBJDMXYZZ_BJDID");

                            // Column names run from XLWBBJDMXYZZ_YZZ01 to YZZ20 with zero padding,
                            // e.g. i=7 gives XLWBBJDMXYZZ_YZZ07.
                            for (int i = 1; i <= 20; i++)
                                SQLDberp.Add(string.Format(",XLWBBJDMXYZZ_YZZ{0}", i.ToString().PadLeft(2, '0')));

                            SQLDberp.Add(") values(:XLWBBJDMX_WBBJDID,:XLWBBJDMX_DRHH,:XLWBBJDMX_BJDID");

                            // The edited column gets the bound value; each of the other 19 takes
                            // the row's current cell converted to a number and written into the
                            // SQL as a literal.
                            for (int i = 1; i <= 20; i++)
                            {
                                string sYZZ = string.Format("XLWBBJDMXYZZ_YZZ{0}", i.ToString().PadLeft(2, '0'));
                                if (sYZZ.Equals(sCHANGE_FIELD))
                                    SQLDberp.Add(",:pYZZ");
                                else
                                    SQLDberp.Add(string.Format(",{0}", CMISproConvert.StrToFloat(e.RowData[sYZZ].ToString().Trim())));
                            }

                            SQLDberp.Add(")");
                            SQLDberp.ParamByName("XLWBBJDMX_WBBJDID").Value = e.MasterDataSet["txtWBBJDID"].Trim();
                            SQLDberp.ParamByName("XLWBBJDMX_BJDID").Value = this.sSELBJDID;
                            SQLDberp.ParamByName("XLWBBJDMX_DRHH").Value = sDRHH;
                            SQLDberp.ParamByName("pYZZ").Value = CMISproConvert.StrToFloat(sLMZ);
                            Dberp.ExecSQL(SQLDberp);
                        }
                    }
                    else
                    {
                        // Sets the edited column plus flag, level and XDBZ when their change flags
                        // are set; no branch above sets a flag for the column being edited, so no
                        // column is assigned twice.
                        SQLDberp.Add("update XLWBBJDMX set " + sCHANGE_FIELD + " = :XLWBBJDMX_LMZ ");
                        if (bXLBZCHANGE)
                        {
                            SQLDberp.Add(" ,XLWBBJDMX_XLBZID = :pXLBZ ");
                        }
                        if (bDYDJCHANGE)
                        {
                            SQLDberp.Add(" ,XLWBBJDMX_DYDJID = :pDYDJ ");
                        }
                        if (bXDBZCHANGE)
                        {
                            SQLDberp.Add(" ,XLWBBJDMX_XDBZ = 'Y' ");
                        }
                        SQLDberp.Add(" WHERE 1 = 1 ");
                        SQLDberp.Add(" and XLWBBJDMX_WBBJDID=:XLWBBJDMX_WBBJDID and XLWBBJDMX_BJDID=:XLWBBJDMX_BJDID and XLWBBJDMX_DRHH=:XLWBBJDMX_DRHH ");
                        // Blank values are written as a single space; cleared flag and level below
                        // follow the same rule.
                        SQLDberp.ParamByName("XLWBBJDMX_LMZ").Value = sLMZ.Equals("") ? " " : sLMZ;
                        SQLDberp.ParamByName("XLWBBJDMX_WBBJDID").Value = e.MasterDataSet["txtWBBJDID"].Trim();
                        SQLDberp.ParamByName("XLWBBJDMX_BJDID").Value = this.sSELBJDID;
                        SQLDberp.ParamByName("XLWBBJDMX_DRHH").Value = sDRHH;
                        if (bXLBZCHANGE)
                        {
                            SQLDberp.ParamByName("pXLBZ").Value = sXLBZID.Equals("") ? " " : sXLBZID;
                        }
                        if (bDYDJCHANGE)
                        {
                            SQLDberp.ParamByName("pDYDJ").Value = sDYDJID.Equals("") ? " " : sDYDJID;
                        }
                        Dberp.ExecSQL(SQLDberp);
                    }

                    Dberp.CommitTrans();
                }
                catch (Exception ex)
                {
                    // On any failure the transaction is rolled back and a message with the
                    // exception text is shown; the row number is then not echoed back.
                    Dberp.RollbackTrans();
                    ShowMessage("操作不成功，请重新打开该页面！" + ex);
                    return;
                }

                // The row number is echoed as the last result pair, and only after a successful
                // commit.
                e.ResultPairs.Add("XLWBBJDMX_DRHH", e.RowData["XLWBBJDMX_DRHH"].ToString().Trim());
            }
        }
    }

}
