/*
 * Imports external cable product lines from a grid on a dialog page into staging tables, and
 * builds the query that lists staged detail rows with validation flags. On load, the page builds
 * the grid's header titles from the import-column map, lets report and user-defined names override
 * the fixed ones, and writes the titles and the column count to hidden fields. On confirm, the
 * grid arrives as JSON in a hidden field and becomes a DataTable. Its rows are then inserted into
 * XLWBBJDNR inside one transaction, split into batches of a configured size, and each batch gets a
 * new ID and header row. The detail entity assembles the select over XLWBBJDMX, marking missing
 * model, spec, voltage-grade and price matches and applying optional filters.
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
using BraraRia.N_MISPRO.Database.SQLServer;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.StringUtility;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Entity with no members of its own; the attribute binds it to XLWBBJDNR in DBERP, and
    /// Page_Load hands an instance to the base page as CurEntity. Its Umid matches the UMID that
    /// Page_Load sets.
    /// </summary>
    [TableMapAttribute(DB = "DBERP", DbTableName = "XLWBBJDNR",
       Umid = 100860174, IsWorkFlow = false, IsAttach = false, UseWhr = false)]
    public class WbbjdRecord : EntityManager
    { }

    public partial class XLBJD_WBBJDXDRInfo : SingleCardBase
    {
        protected System.Web.UI.WebControls.Table LayoutTable;
        protected gtToolButton ConfirmButton;
        protected gtToolButton CancelButton;
        /// <summary>
        /// Filled on the client with the grid as a JSON array of objects; btnQD_Click parses it
        /// with ConvertJsonToDataTable.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField txttabledata;
        /// <summary>
        /// Set by Page_Load to the number of import columns plus one for the leading sequence
        /// column.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField txtCols;
        protected System.Web.UI.WebControls.HiddenField txtTitle;
        protected System.Web.UI.HtmlControls.HtmlTable myTable;
        /// <summary>
        /// Shadows the page's Master with the specific master type so the toolbar switches below
        /// can be set.
        /// </summary>
        public MasterSingleCard Master { get { return (MasterSingleCard)((System.Web.UI.Page)this).Master; } }
        private WbbjdRecord entity = new WbbjdRecord();
        protected void Page_Load(object sender, EventArgs e)
        {
            this.UMID = 100860174;
            this.UMName = "外部线缆产品导入";

            this.CurMaster = this.Master;
            this.CurEntity = entity;

            // All standard toolbar actions are turned off; saving and closing go through
            // btnQD_Click and btnQX_Click instead.
            Master.EnableAttachBtn = false;
            Master.EnableCancelBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableInsertBtn = false;
            Master.EnablePrintBtn = false;
            Master.EnableRefreshBtn = false;
            Master.EnableSaveBtn = false;

            // Set in seconds; a large import is inserted row by row within a single request.
            Server.ScriptTimeout = 3600;

            // 系统初始参数
            QuoteSettings sig = XLBJDUtils.GetQuoteConfigByMdId(100860000);

            string sZHCPML = sig.SalesProductFlag;
            string sPWQD = sig.SalesPositionChannel;

            // These page parameters, with the two settings, select the import column set;
            // btnQD_Click reads the same ones so both handlers see the same columns in the same
            // order.
            string sXSYXJ = PageParam.GetRTrimString("XSYXJ");
            string sXSYZ = PageParam.GetRTrimString("XSYZ");
            string sXSYSCP = PageParam.GetRTrimString("XSYSCP");
            string sXSBH = PageParam.GetRTrimString("XSBH");
            string sXSCPBJXJ = PageParam.GetRTrimString("XSCPBJXJ");
            bool isCGSC = false;

            int intColCount = 0;
            string strColTitle = "";
            // The grid's first column is a sequence number, not an import column;
            // ConvertJsonToDataTable drops it again when the grid comes back.
            strColTitle += "序号,";
            intColCount++;

            Dictionary<string, string> dicWBBJDDRList_GDLM = XLBJD_WBBJDDRList.GetGDLM();

            Dictionary<string, string> dicWBBJDDRList_DRLM = XLBJD_WBBJDDRList.GetDRLM(sXSYXJ, sXSYSCP, sXSYZ, sXSBH, sXSCPBJXJ, sZHCPML, sPWQD, isCGSC, PageParam.GetRTrimString("BJDID"));

            PricingCategoryInfo bjflxx = XLBJDUtils.GetBJFLXXByBJDID(PageParam.GetRTrimString("BJDID"));

            // A non-blank simplified report code replaces the title of column code O.
            if (!string.IsNullOrEmpty(bjflxx.SimplifiedReportCode.Trim()))
            {
                dicWBBJDDRList_GDLM["O"] = bjflxx.SimplifiedReportCode.Trim();
            }

            // 获取自定义列名
            Dictionary<string, string> dicWBBJDDRList_WBBJDYZZGDLM = XLWBBJDUtils.GetWBBJDYZZGDLM(PageParam.GetRTrimString("BJDID"));

            // 合并
            foreach (KeyValuePair<string, string> kvpzbl in dicWBBJDDRList_WBBJDYZZGDLM) dicWBBJDDRList_GDLM[kvpzbl.Key] = kvpzbl.Value;

            // Titles follow the import-column map's enumeration order, which is also the order
            // btnQD_Click uses to map grid columns to LMNR slots. Example: two keys give a column
            // count of 3, counting the sequence column.
            foreach (string strKey in dicWBBJDDRList_DRLM.Keys)
            {
                strColTitle += dicWBBJDDRList_GDLM[strKey] + ",";
                intColCount++;
            }
            strColTitle.TrimEnd(',');

            txtCols.Value = intColCount.ToString();
            txtTitle.Value = strColTitle;
            InitPage();
        }
        /// <summary>
        /// Saves the grid: finds how many rows to import, inserts each into XLWBBJDNR under the
        /// current batch ID, and starts a new batch ID and header every intPageSize rows. It then
        /// completes each batch header with totals and a shared group number. All inserts run in
        /// one database transaction; any exception rolls it back and shows the message, otherwise
        /// the dialog closes.
        /// </summary>
        protected void btnQD_Click(object sender, System.EventArgs e)
        {
            DataTable tableData = ConvertJsonToDataTable(txttabledata.Value);

            // Rows per batch, read through GetOption.
            int intPageSize = CMISproConvert.StrToInt(GetOption(100860043, "BJU069"));
            // 系统初始参数
            QuoteSettings sig = XLBJDUtils.GetQuoteConfigByMdId(100860000);

            string sZHCPML = sig.SalesProductFlag;
            string sPWQD = sig.SalesPositionChannel;

            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sXSYXJ = PageParam.GetRTrimString("XSYXJ");
            string sXSYZ = PageParam.GetRTrimString("XSYZ");
            string sXSYSCP = PageParam.GetRTrimString("XSYSCP");
            string sXSBH = PageParam.GetRTrimString("XSBH");
            string sXSCPBJXJ = PageParam.GetRTrimString("XSCPBJXJ");
            bool isCGSC = false;

            string sHTBH = PageParam.GetRTrimString("HTBH");

            // A blank quote ID is stored as a single space, the same blank form the SQL uses with
            // isnull(...,' ').
            if (sBJDID.Equals(""))
            {
                sBJDID = " ";
            }

            // Ends as one past the last row that has any non-blank cell, so trailing empty rows
            // are dropped while empty rows between filled ones are still imported. The break only
            // leaves the cell loop. Example: filled, empty, filled, empty gives 3.
            int intRowCounts = 0;

            for (int i = 0; i < tableData.Rows.Count; i++)
            {
                for (int j = 0; j < tableData.Columns.Count; j++)
                {
                    if (!tableData.Rows[i][j].ToString().Trim().Equals(""))
                    {
                        intRowCounts = i + 1;
                        break;
                    }

                }
            }


            bool issaved = false;

            string sWBBJDID = "";
            double count = 0;

            // The second '|'-separated part of txtTimeSpan is stored with each batch header. This
            // runs before the try block, so a value without '|' throws IndexOutOfRangeException
            // before any transaction starts.
            string sTimeSpan = PageParam.GetRTrimString("txtTimeSpan");
            string sTSmsBC = sTimeSpan.Split('|')[1];

            string sWBBJDMH = "";
            // Counts the batch IDs created; with a positive page size it ends equal to the number
            // of batches handed to ComplementXLWBBJDML.
            int numberOFWBBJD = 1;

            // Must be built from the same parameters as in Page_Load so the grid columns line up
            // with the map's keys.
            Dictionary<string, string> dicWBBJDDRList_DRLM = XLBJD_WBBJDDRList.GetDRLM(sXSYXJ, sXSYSCP, sXSYZ, sXSBH, sXSCPBJXJ, sZHCPML, sPWQD, isCGSC, sBJDID);

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            try
            {
                db.BeginTrans();

                // The statement is built once and its parameters are reassigned for every row;
                // isnull turns any null slot into a single space.
                sql.Clear();
                sql.Add("insert into XLWBBJDNR(");
                sql.Add("  XLWBBJDNR_BJDID, XLWBBJDNR_WBBJDID, XLWBBJDNR_DRHH, ");
                sql.Add("  XLWBBJDNR_LMNR01, XLWBBJDNR_LMNR02, XLWBBJDNR_LMNR03, XLWBBJDNR_LMNR04, XLWBBJDNR_LMNR05, XLWBBJDNR_LMNR06,");
                sql.Add("  XLWBBJDNR_LMNR07, XLWBBJDNR_LMNR08, XLWBBJDNR_LMNR09,XLWBBJDNR_LMNR10,XLWBBJDNR_LMNR11,XLWBBJDNR_LMNR12,XLWBBJDNR_LMNR13,XLWBBJDNR_LMNR14,XLWBBJDNR_LMNR15,XLWBBJDNR_LMNR16,XLWBBJDNR_LMNR17,XLWBBJDNR_LMNR18,");
                sql.Add("  XLWBBJDNR_LMNR19,XLWBBJDNR_LMNR20,XLWBBJDNR_LMNR21,XLWBBJDNR_LMNR22,XLWBBJDNR_LMNR23,XLWBBJDNR_LMNR24,XLWBBJDNR_LMNR25)");
                sql.Add("values (:XLWBBJDNR_BJDID, :XLWBBJDNR_WBBJDID, :XLWBBJDNR_DRHH, ");
                sql.Add("  isnull(:XLWBBJDNR_LMNR01,' '), isnull(:XLWBBJDNR_LMNR02,' '), isnull(:XLWBBJDNR_LMNR03,' '), isnull(:XLWBBJDNR_LMNR04,' '), isnull(:XLWBBJDNR_LMNR05,' '), isnull(:XLWBBJDNR_LMNR06,' '),");
                sql.Add("  isnull(:XLWBBJDNR_LMNR07,' '), isnull(:XLWBBJDNR_LMNR08,' '), isnull(:XLWBBJDNR_LMNR09,' '), isnull(:XLWBBJDNR_LMNR10,' '), isnull(:XLWBBJDNR_LMNR11,' '), isnull(:XLWBBJDNR_LMNR12,' '),");
                sql.Add("  isnull(:XLWBBJDNR_LMNR13,' '), isnull(:XLWBBJDNR_LMNR14,' '), isnull(:XLWBBJDNR_LMNR15,' '), isnull(:XLWBBJDNR_LMNR16,' '), isnull(:XLWBBJDNR_LMNR17,' '), isnull(:XLWBBJDNR_LMNR18,' '),");
                sql.Add("  isnull(:XLWBBJDNR_LMNR19,' '), isnull(:XLWBBJDNR_LMNR20,' '), isnull(:XLWBBJDNR_LMNR21,' '), isnull(:XLWBBJDNR_LMNR22,' '), isnull(:XLWBBJDNR_LMNR23,' '), isnull(:XLWBBJDNR_LMNR24,' '),");
                sql.Add("  isnull(:XLWBBJDNR_LMNR25,' '))");

                // Batching trace with intPageSize 100 and 250 rows: at i 0 ID A is created because
                // nothing is saved yet, i 100 creates B and i 200 creates C. That leaves
                // numberOFWBBJD at 3 and sWBBJDMH as ,A,B,C.
                for (int i = 0; i < intRowCounts; i++)
                {
                    if (i == intPageSize * numberOFWBBJD)
                    {
                        numberOFWBBJD++;
                        sWBBJDID = XLWBBJDUtils.GetNewWBBJDID();
                        sWBBJDMH = sWBBJDMH + "," + sWBBJDID;
                        XLBJD_WBBJDDRList.InsertWBBJDML(sBJDID, sWBBJDID, sHTBH, sTSmsBC, tSession);
                    }

                    // issaved is false only before the first insert, so this branch creates the
                    // first batch ID and its header.
                    if (!issaved)
                    {
                        sWBBJDID = XLWBBJDUtils.GetNewWBBJDID();
                        sWBBJDMH = sWBBJDMH + "," + sWBBJDID;

                        XLBJD_WBBJDDRList.InsertWBBJDML(sBJDID, sWBBJDID, sHTBH, sTSmsBC, tSession);
                    }

                    sql.ParamByName("XLWBBJDNR_BJDID").Value = sBJDID;
                    sql.ParamByName("XLWBBJDNR_WBBJDID").Value = sWBBJDID;
                    // Import line numbers run from 1 to intRowCounts across all batches and do not
                    // restart per batch.
                    sql.ParamByName("XLWBBJDNR_DRHH").Value = (i + 1).ToString();

                    // Grid column intDrlm-1 fills slot LMNR intDrlm. Values are read by position,
                    // not by name, so the DataTable column order must match the key order, and at
                    // most 25 keys fit.
                    int intDrlm = 1;

                    foreach (string strDRLM in dicWBBJDDRList_DRLM.Keys)
                    {
                        // Numeric column codes and user-defined value columns are stored as the
                        // text of the parsed number. Other cells are trimmed, and an empty cell is
                        // stored as a single space.
                        if (strDRLM.Equals("5") || strDRLM.Equals("6") || strDRLM.Equals("B") || strDRLM.Equals("G") || strDRLM.Equals("H") || strDRLM.Equals("P") || XLWBBJDUtils.IsWBBJDYZZLM(strDRLM))
                            sql.ParamByName("XLWBBJDNR_LMNR" + intDrlm.ToString().PadLeft(2, '0')).Value = CMISproConvert.StrToFloat(tableData.Rows[i][intDrlm - 1].ToString().Trim()).ToString().Trim();
                        else
                            sql.ParamByName("XLWBBJDNR_LMNR" + intDrlm.ToString().PadLeft(2, '0')).Value = tableData.Rows[i][intDrlm - 1].ToString().Trim().Equals("") ? " " : tableData.Rows[i][intDrlm - 1].ToString().Trim();

                        intDrlm++;
                    }

                    // The insert names all 25 slots, so every slot past the last import column
                    // gets a single space. Example: 18 keys leave intDrlm at 19, and slots 19 to
                    // 25 are blanked.
                    if (intDrlm < 26)
                    {
                        for (; intDrlm < 26; intDrlm++)
                        {
                            sql.ParamByName("XLWBBJDNR_LMNR" + intDrlm.ToString().PadLeft(2, '0')).Value = " ";
                        }
                    }

                    db.ExecSQL(sql);

                    // Total rows inserted over all batches; every batch header receives it as
                    // text.
                    count++;

                    issaved = true;
                }

                // Skipped when no row had data, so an empty grid commits nothing and still closes
                // the dialog.
                if (issaved)
                {
                    string[] strWBBJDIDArray = sWBBJDMH.TrimStart(',').Split(',');

                    // One group number, one above the value GetMaxXH returns, is shared by every
                    // batch of this import. Each batch also gets its 1-based position and the
                    // batch total.
                    int intMaxXH = CMISproDataBase.GetMaxXH("DBERP", "XLWBBJDML", "XLWBBJDML_MLFZH", "") + 1;
                    for (int i = 0; i < strWBBJDIDArray.Length; i++) XLBJD_WBBJDDRList.ComplementXLWBBJDML(strWBBJDIDArray[i], sBJDID, sTSmsBC, count.ToString().Trim(), i + 1, numberOFWBBJD, intMaxXH, sXSYXJ, sXSYZ, sXSYSCP, sXSBH, sXSCPBJXJ, "Y", tSession);
                }

                db.CommitTrans();

                // The dialog closes only after the commit; on failure it stays open and shows the
                // error.
                DialogOperationScript script = new DialogOperationScript(this);
                script.CloseSelf();
                script.Execute();
            }
            catch (Exception ex)
            {
                issaved = false;
                db.RollbackTrans();

                ShowMessage(ex.Message);
            }
        }
        protected void btnQX_Click(object sender, System.EventArgs e)
        {
            CloseWindow();
        }





        #region
        /// <summary>
        /// Turns a JSON array of objects into a string DataTable. The first object is a header:
        /// column names are the values of its properties, skipping the first property. Each later
        /// object is a data row whose properties after the first go into the column named like the
        /// property, so header values must equal the row property names or the row indexer throws.
        /// Example: [{"x":"x","a":"a","b":"b"},{"x":"1","a":"YJV","b":"3"}] gives columns a and b
        /// and one row YJV, 3. An empty array gives an empty table.
        /// </summary>
        public DataTable ConvertJsonToDataTable(string jsonData)
        {
            DataTable dataTable = new DataTable();
            JArray jsonArray = JArray.Parse(jsonData);
            int _index = 0;
            if (jsonArray.Count > 0)
            {
                foreach (JToken jsonToken in jsonArray[0])
                {
                    //第一行列
                    if (_index > 0)
                    {
                        // The children of a property token are its value, so the break takes that
                        // value as the column name; a repeated header value makes Columns.Add
                        // throw.
                        foreach (var v in jsonToken.Children())
                        {
                            dataTable.Columns.Add(v.ToString(), typeof(string));
                            break;
                        }
                    }
                    _index++;
                }
            }

            int _jindex = 0;
            // Each element is cast to JObject, so an element that is not an object throws; element
            // 0 is skipped as the header.
            foreach (JObject jsonObject in jsonArray)
            {
                if (_jindex > 0)
                {//第一行列
                    _index = 0;
                    DataRow dr = dataTable.NewRow();
                    foreach (JProperty jsonProperty in jsonObject.Properties())
                    {
                        if (_index > 0)
                        {//第一行列
                            dr[jsonProperty.Name] = jsonProperty.Value.ToString();
                        }
                        _index++;
                    }
                    dataTable.Rows.Add(dr);
                }
                _jindex++;
            }
            return dataTable;
        }
        #endregion
    }




    /// <summary>
    /// Query entity over the staged detail table XLWBBJDMX. Its public fields are filter and option
    /// values that the caller sets before SetQuerySql builds the select.
    /// </summary>
    [EntityTypeAttribute(Db = "DBERP",
                       Table = "XLWBBJDMX",
                       IsWf = false,
                       IsWhr = false,
                       WhrPrefix = "",
                       IsAttach = false,
                       DocGrpId = "",
                       DocFjs = "")]
    public class XLBJD_WBBJDMXEntity : EntityObject
    {
        /// <summary>
        /// Required: when empty, the query gets 1 &lt;&gt; 1 and returns no rows; when set, it is
        /// matched together with sBJDID.
        /// </summary>
        public string sWBBJDID = "";
        /// <summary>
        /// Defaults to a single space, the stored form of a blank quote ID.
        /// </summary>
        public string sBJDID = " ";
        /// <summary>
        /// Used only to decide whether the user-defined value columns are selected and joined.
        /// </summary>
        public string sTargetBJDID = "";

        /// <summary>
        /// When IsJGEJGB accepts this ID, price coverage is checked against XLXSCLQD; otherwise it
        /// is the price table ID for the XLXSJGBMX join, unless sJGCIDS is set.
        /// </summary>
        public string sJGBID = "";

        /// <summary>
        /// Optional second price table: rows it covers are not flagged CLQWSC, and filter 5
        /// excludes them too.
        /// </summary>
        public string sJGFID = "";
        /// <summary>
        /// When non-empty, replaces sJGBID in the XLXSJGBMX join and in filter 5, through
        /// CMISproDataBase.GetWhereEqual.
        /// </summary>
        public string sJGCIDS = "";

        /// <summary>
        /// For this field, sXLBZID and sDYDJID, the value 空 ("empty") selects rows where the field
        /// is blank; any other value must match exactly.
        /// </summary>
        public string sXLXHID = "";

        public string sXLBZID = "";

        public string sDYDJID = "";

        public string sXLYSID = "";

        public string sJLDW = "";

        public string sXD = "";

        public string sWG = "";

        public string sBJCP = "";

        public string sZHCPML = "";

        /// <summary>
        /// Problem filter code: 1 model missing, 2 spec without a valid replacement, 3 voltage
        /// grade missing, 4 any of these three, 5 no price entry; other values add no condition.
        /// </summary>
        public string sBHFCX = "";

        /// <summary>
        /// Import column number whose XLWBBJDNR text is selected as XLWBBJDNR_LMNR; it is padded to
        /// two digits, so 7 reads XLWBBJDNR_LMNR07.
        /// </summary>
        public string sLMNR = "";

        /// <summary>
        /// Builds the select in order: columns, CASE flags, value columns, joins, then filters.
        /// Each conditional column has a conditional join further down that uses the same test, and
        /// the two must stay in step.
        /// </summary>
        public override SqlBuilder SetQuerySql()
        {
            SqlBuilder ts = base.SetQuerySql();

            ts.Add("   select XLWBBJDMX_DRHH,XLWBBJDMX_BJCP, XLWBBJDMX_WLID, XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,  ");

            if (!sLMNR.Equals(""))
            {
                ts.Add(string.Format("  XLWBBJDNR_LMNR{0} as XLWBBJDNR_LMNR, ", sLMNR.PadLeft(2, '0')));
            }

            ts.Add("   RTRIM(XLWBBJDMX_XLBZID)||'|'||RTRIM(XLBZ_XLBZLXMC) AS XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,RTRIM(XLWBBJDMX_XLYSID)||'|'||RTRIM(XLYSB_XLYSMC) AS XLWBBJDMX_XLYSID,  XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_YXJG,XLWBBJDMX_YSCP,XLWBBJDMX_KHWLID,XLWBBJDMX_YZ, ");
            ts.Add(" XLWBBJDMX_FBH,XLWBBJDMX_CPBJXJ,XLWBBJDMX_BJJEXJ,XLWBBJDMX_WGCPBZ,XLWBBJDMX_JMBGS,XLWBBJDMX_LSJGBBJ,XLWBBJDMX_BZ,XLWBBJDMX_XDBZ, ");

            // CLQWSC becomes Y when the row has no usable price. In the XLXSCLQD branch this means
            // the joined WPID, or a missing match, is anything but ZZZZ; in the other branch it
            // means no XLXSJGBMX row joined.
            if (XLBJDUtils.IsJGEJGB(sJGBID))
            {
                ts.Add("  case when ( isnull(XLXSCLQD_WPID,' ') <> 'ZZZZ' ");
            }

            else
            {
                ts.Add("   case when ( isnull(XLXSJGBMX_JGBID,' ') = ' '  ");
            }

                // Applies to both branches: a row that is also priced in the sJGFID table is not
                // flagged.
                if (!sJGFID.Equals(""))
                {
                    ts.Add("  and not exists (select 1 from XLXSJGBMX JGBMX WHERE JGBMX.XLXSJGBMX_JGBID = :JGFID_CLQWSC  and JGBMX.XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and JGBMX.XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID ");
                    ts.Add("   and JGBMX.XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and JGBMX.XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' '))");
                    ts.ParamByName("JGFID_CLQWSC").Value = sJGFID;
                }

            ts.Add("   ) then 'Y' else 'N' end as CLQWSC,");
            // These three flags are Y only when an ID is given but its lookup join found nothing;
            // a blank ID counts as N. The spec lookup goes through the replacement table
            // XLXSBJXLGGTHB and must also match the model's XLGGJDGZ, which defaults to '0'.
            ts.Add("   case when isnull(XLWBBJDMX_XLXHID,' ') = ' ' then 'N' when isnull(XLXHB_XLXHID,' ') = ' ' then 'Y' else 'N' end as XHBHG,");
            ts.Add("   case when isnull(XLWBBJDMX_XLGGID,' ') = ' ' then 'N' when isnull(XLGGB_XLGGID,' ') = ' ' then 'Y' else 'N' end as GGBHG,");
            ts.Add("   case when isnull(XLWBBJDMX_DYDJID,' ') = ' ' then 'N' when isnull(XLDYDJB_DYDJID,' ') = ' ' then 'Y' else 'N' end as DYDJBHG ");

            ts.Add("  ,isnull(XLWBBJDMX_ZHCPMLMC,' ') as XLWBBJDMX_ZHCPMLMC,isnull(XLWBBJDMX_CPMLMC,' ') as XLWBBJDMX_CPMLMC,XLWBBJDMX_PWQDID,XLWBBJDMX_PWQDWLMC,XLWBBJDMX_PWQDMS,XLWBBJDMX_GWWLBM ");

            // When there are no user-defined value columns, 20 constant 0.0 columns keep the
            // result shape the same.
            if (XLWBBJDUtils.GetWBBJDDRYZList(this.sTargetBJDID).Length > 0)
            {
                ts.Add("  ,XLWBBJDMXYZZ_YZZ01,XLWBBJDMXYZZ_YZZ02,XLWBBJDMXYZZ_YZZ03,XLWBBJDMXYZZ_YZZ04,XLWBBJDMXYZZ_YZZ05 ");
                ts.Add("  ,XLWBBJDMXYZZ_YZZ06,XLWBBJDMXYZZ_YZZ07,XLWBBJDMXYZZ_YZZ08,XLWBBJDMXYZZ_YZZ09,XLWBBJDMXYZZ_YZZ10 ");
                ts.Add("  ,XLWBBJDMXYZZ_YZZ11,XLWBBJDMXYZZ_YZZ12,XLWBBJDMXYZZ_YZZ13,XLWBBJDMXYZZ_YZZ14,XLWBBJDMXYZZ_YZZ15 ");
                ts.Add("  ,XLWBBJDMXYZZ_YZZ16,XLWBBJDMXYZZ_YZZ17,XLWBBJDMXYZZ_YZZ18,XLWBBJDMXYZZ_YZZ19,XLWBBJDMXYZZ_YZZ20 ");
            }
            else
            {
                for (int i = 1; i <= 20; i++) ts.Add(string.Format(" ,0.0 as XLWBBJDMXYZZ_YZZ{0}", i.ToString().PadLeft(2, '0')));
            }

            ts.Add("   from XLWBBJDMX ");

            if (XLBJDUtils.IsJGEJGB(sJGBID))
            {
                ts.Add("   left join XLXSCLQD on XLXSCLQD_XLXHID=XLWBBJDMX_XLXHID and XLXSCLQD_XLGGID=XLWBBJDMX_XLGGID and XLXSCLQD_XLBZID=XLWBBJDMX_XLBZID and XLXSCLQD_DYDJID=isnull(XLWBBJDMX_DYDJID,' ') ");
            }

            ts.Add("   left join XLXHB on XLXHB_XLXHID=XLWBBJDMX_XLXHID ");
            ts.Add("   left join XLXSBJXLGGTHB XLXSBJXLGGTHB_GG on XLXSBJXLGGTHB_GG.XLXSBJXLGGTHB_XLGGID = XLWBBJDMX_XLGGID ");
            ts.Add("   left join XLGGB on XLGGB_XLGGID=isnull(XLXSBJXLGGTHB_GG.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
            ts.Add("   left join XLBZ on XLBZ_XLBZID=XLWBBJDMX_XLBZID ");
            ts.Add("   left join XLDYDJB on XLDYDJB_DYDJID=XLWBBJDMX_DYDJID ");
            ts.Add("   left join XLYSB on XLYSB_XLYSID=XLWBBJDMX_XLYSID ");

            // The price-table join exists only outside the XLXSCLQD case, matching the CASE branch
            // above that reads XLXSJGBMX_JGBID.
            if (!XLBJDUtils.IsJGEJGB(sJGBID))
            {
                if (this.sJGCIDS.Equals(""))
                {
                    ts.Add("   left join XLXSJGBMX on XLXSJGBMX_JGBID = :JGBID_JOIN  and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID ");
                    ts.ParamByName("JGBID_JOIN").Value = sJGBID;

                }
                else
                {
                    ts.Add("   left join XLXSJGBMX on " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", this.sJGCIDS) + " and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID ");
                }
                // Continues the ON clause of whichever join was just added.
                ts.Add("   and XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' ') ");
            }
            if (!sLMNR.Equals(""))
            {
                ts.Add("  left join XLWBBJDNR on XLWBBJDNR_BJDID = XLWBBJDMX_BJDID and XLWBBJDNR_WBBJDID = XLWBBJDMX_WBBJDID and XLWBBJDNR_DRHH = XLWBBJDMX_DRHH ");
            }

            if (XLWBBJDUtils.GetWBBJDDRYZList(this.sTargetBJDID).Length > 0)
            {
                ts.Add("  left join XLWBBJDMXYZZ on XLWBBJDMXYZZ_WBBJDID=XLWBBJDMX_WBBJDID ");
                ts.Add("    and XLWBBJDMXYZZ_DRHH=XLWBBJDMX_DRHH and XLWBBJDMXYZZ_BJDID=XLWBBJDMX_BJDID ");
            }

            // Lets every following condition start with and.
            ts.Add("   where 1 = 1 ");
            if (!this.sWBBJDID.Equals(""))
            {
                ts.Add("   and XLWBBJDMX_WBBJDID =:XLWBBJDMX_WBBJDID and XLWBBJDMX_BJDID=:XLWBBJDMX_BJDID ");
                ts.ParamByName("XLWBBJDMX_WBBJDID").Value = this.sWBBJDID;
                ts.ParamByName("XLWBBJDMX_BJDID").Value = this.sBJDID;
            }
            else
            {
                ts.Add("  and  1 <> 1 ");
            }
            if (!string.IsNullOrEmpty(sXLXHID))
            {
                if (sXLXHID.Equals("空"))
                {
                    ts.Add("  and isnull(XLWBBJDMX_XLXHID,' ') = ' ' ");
                }
                else
                {
                    ts.Add("  and XLWBBJDMX_XLXHID = :XLWBBJDMX_XLXHID");
                    ts.ParamByName("XLWBBJDMX_XLXHID").Value = sXLXHID;
                }
            }
            if (!string.IsNullOrEmpty(sXLBZID))
            {
                if (sXLBZID.Equals("空"))
                {
                    ts.Add("  and isnull(XLWBBJDMX_XLBZID,' ') = ' ' ");
                }
                else
                {
                    ts.Add("  and XLWBBJDMX_XLBZID = :XLWBBJDMX_XLBZID");
                    ts.ParamByName("XLWBBJDMX_XLBZID").Value = sXLBZID;
                }
            }
            if (!string.IsNullOrEmpty(sDYDJID))
            {
                if (sDYDJID.Equals("空"))
                {
                    ts.Add("  and isnull(XLWBBJDMX_DYDJID,' ') = ' ' ");
                }
                else
                {
                    ts.Add("  and XLWBBJDMX_DYDJID = :XLWBBJDMX_DYDJID");
                    ts.ParamByName("XLWBBJDMX_DYDJID").Value = sDYDJID;
                }
            }
            if (!string.IsNullOrEmpty(sXLYSID))
            {
                ts.Add("  and XLWBBJDMX_XLYSID = :XLWBBJDMX_XLYSID");
                ts.ParamByName("XLWBBJDMX_XLYSID").Value = sXLYSID;
            }
            if (!string.IsNullOrEmpty(sJLDW))
            {
                ts.Add("  and XLWBBJDMX_JLDW = :XLWBBJDMX_JLDW");
                ts.ParamByName("XLWBBJDMX_JLDW").Value = sJLDW;
            }
            if (!string.IsNullOrEmpty(sXD))
            {
                ts.Add("  and XLWBBJDMX_XDBZ = :XLWBBJDMX_XDBZ");
                ts.ParamByName("XLWBBJDMX_XDBZ").Value = sXD;
            }
            if (!string.IsNullOrEmpty(sWG))
            {
                ts.Add("  and XLWBBJDMX_WGCPBZ = :XLWBBJDMX_WGCPBZ");
                ts.ParamByName("XLWBBJDMX_WGCPBZ").Value = sWG;
            }
            if (!string.IsNullOrEmpty(sBJCP))
            {
                // Asterisks become × on both sides, so entering 3*2.5 matches a stored 3×2.5; the
                // % wrapping makes it a contains match.
                ts.Add("  and replace(XLWBBJDMX_BJCP,'*','×') like :XLWBBJDMX_BJCP");
                ts.ParamByName("XLWBBJDMX_BJCP").Value = "%" + sBJCP.Replace('*', '×') + "%";
            }
            // The product-directory filter applies only when the quote settings' SalesProductFlag
            // is Z.
            if (!string.IsNullOrEmpty(sZHCPML) && XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesProductFlag == "Z")
            {
                ts.Add("  and XLWBBJDMX_ZHCPMLMC like :ZHCPML ");
                ts.ParamByName("ZHCPML").Value = "%" + sZHCPML + "%";
            }
            if (!string.IsNullOrEmpty(sBHFCX))
            {
                if (sBHFCX.Equals("1"))
                {
                    ts.Add(" and not exists (select 1 from XLXHB WHERE XLXHB_XLXHID = XLWBBJDMX_XLXHID) ");
                }
                else if (sBHFCX.Equals("2"))
                {
                    // A spec counts as a problem when no replacement row leads to an existing
                    // XLGGB entry.
                    ts.Add(" and not exists (select XLXSBJXLGGTHB_BHG2.XLXSBJXLGGTHB_XLGGID from XLXSBJXLGGTHB XLXSBJXLGGTHB_BHG2 ");
                    ts.Add("   left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_BHG2.XLXSBJXLGGTHB_XLGGIDCH ");
                    ts.Add("   where XLXSBJXLGGTHB_BHG2.XLXSBJXLGGTHB_XLGGID = XLWBBJDMX_XLGGID ");
                    ts.Add("     and isnull(XLGGB.XLGGB_XLGGID,' ')<>' ') ");
                }
                else if (sBHFCX.Equals("3"))
                {
                    ts.Add(" and not exists (select 1 from XLDYDJB WHERE XLDYDJB_DYDJID = isnull(XLWBBJDMX_DYDJID,' ')) ");
                }
                else if (sBHFCX.Equals("4"))
                {
                    ts.Add(" and ( not exists (select 1 from XLXHB WHERE XLXHB_XLXHID = XLWBBJDMX_XLXHID) ");

                    ts.Add(" or not exists (select XLXSBJXLGGTHB_BHG4.XLXSBJXLGGTHB_XLGGID from XLXSBJXLGGTHB XLXSBJXLGGTHB_BHG4 ");
                    ts.Add("   left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_BHG4.XLXSBJXLGGTHB_XLGGIDCH ");
                    ts.Add("   where XLXSBJXLGGTHB_BHG4.XLXSBJXLGGTHB_XLGGID = XLWBBJDMX_XLGGID ");
                    ts.Add("     and isnull(XLGGB.XLGGB_XLGGID,' ')<>' ') ");
                    ts.Add(" or not exists (select 1 from XLDYDJB WHERE XLDYDJB_DYDJID = isnull(XLWBBJDMX_DYDJID,' ')) ) ");
                }
                else if (sBHFCX.Equals("5"))
                {
                    // With material-list pricing, a ZZZZ entry counts as priced, which agrees with
                    // how the CLQWSC flag is set.
                    if (XLBJDUtils.IsJGEJGB(sJGBID)) ts.Add(" and not exists (select 1 from XLXSCLQD WHERE XLXSCLQD_WPID='ZZZZ' and XLXSCLQD_XLXHID=XLWBBJDMX_XLXHID and XLXSCLQD_XLGGID = XLWBBJDMX_XLGGID and XLXSCLQD_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");
                    else
                    {
                        if (this.sJGCIDS.Equals(""))
                        {
                            ts.Add(" and not exists (select 1 from XLXSJGBMX WHERE XLXSJGBMX_JGBID = :JGBID_BHFCX and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID and XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");
                            ts.ParamByName("JGBID_BHFCX").Value = sJGBID;
                        }
                        else
                        {
                            ts.Add(" and not exists (select 1 from XLXSJGBMX WHERE " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", this.sJGCIDS) + " and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID and XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");
                        }
                    }

                    if (!this.sJGFID.Equals(""))
                    {
                        ts.Add(" and not exists (select 1 from XLXSJGBMX WHERE XLXSJGBMX_JGBID = :JGFID_BHFCX and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID and XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");
                        ts.ParamByName("JGFID_BHFCX").Value = sJGFID;
                    }
                }


            }
            // Rows come back in import line order.
            ts.Add("order by XLWBBJDMX_DRHH ");

            return ts;
        }
    }
}
