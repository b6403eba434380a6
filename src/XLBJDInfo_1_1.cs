/*
 * Supplies the items for drop-down cells in the quote detail grid. On every call it reads the
 * header's category, fills the header's default fields once if BjdFactorBox is empty, and rebuilds
 * the grid's columns through InitGrid. It then fills e.DropDownItems according to
 * e.EventFieldName: XLXSBJDMX_XLBZID, XLXSBJDMX_DYDJID or XLXSBJDMX_JLDW. For the first two,
 * QuoteProductAuxCalc decides which of XLXSCLQD or XLXSJGBMX is queried first, and the other table
 * is queried when the first has no match. Rows that match the grid row's XLXHID and XLGGID are
 * tagged "(*)"; values returned by LoadProductValues for the row's other column can raise some of
 * them to "(**)" and move them to the top. The local flag and lstXLBZID carry state between these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.View;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using System.Web.UI.WebControls;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 报价单明细Grid控件事件
        //获取DropDownColumn的数据源
		protected void grdXLBJDMX_GetDropDownColumnItems(object sender, GetDropDownColumnItemsEventArgs e)
        {
            // Looked up once per call from the header's CategoryCombo. Its QuoteProductAuxCalc
            // sets the order in which the two source tables are tried below, and its two quote
            // fields feed the header defaults further down.
            PricingCategoryInfo BJFLXXData = XLBJDUtils.GetBJFLXX( e.MasterDataSet["CategoryCombo"].Trim());
            //获取报价分类对应的需求来源列内容
            string strJSLMData = XLBJDUtils.GetHidJSLMList(e.MasterDataSet["CategoryCombo"].Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));

            #region 【步骤三：默认字段值】获取表头物料分类对应的显示字段列表信息
            // The indexer reads below need every key to be present in the dictionary GetBJDYZ
            // returns, because a Dictionary indexer throws KeyNotFoundException for a missing key.
            Dictionary<string, string> strBJDYZData;
            // Defaults are loaded only while BjdFactorBox is empty, so values already on the header
            // are kept. This must run before InitGrid, which reads these header fields.
            if (e.MasterDataSet["BjdFactorBox"].Trim().Equals(""))
            { 
                //获取表头物料分类对应的显示字段列表信息
                strBJDYZData = XLBJDUtils.GetBJDYZ(e.MasterDataSet["CategoryCombo"].Trim());
                // Of these header fields, InitGrid is passed BjdFactorBox, txtYZWPIDList,
                // txtReadOnlyYZ, txtZDWPIDList and ApprovalFactorIdBox. txtTJYSList,
                // BzApprovalFactorIdBox, BomFactorBox and SalesAmountBox are only stored here.
                e.MasterDataSet["BjdFactorBox"] = strBJDYZData["BJDYZ"];
                e.MasterDataSet["txtTJYSList"] = strBJDYZData["TJYSList"];
                e.MasterDataSet["txtYZWPIDList"] = strBJDYZData["YZWPIDList"];
                e.MasterDataSet["txtReadOnlyYZ"] = strBJDYZData["ReadOnlyYZ"];
                e.MasterDataSet["txtZDWPIDList"] = strBJDYZData["ZDWPIDList"];

                e.MasterDataSet["ApprovalFactorIdBox"] = strBJDYZData["PFYZ"];
                e.MasterDataSet["BzApprovalFactorIdBox"] = strBJDYZData["BZPFYZ"];
                e.MasterDataSet["BomFactorBox"] = strBJDYZData["BTYZ"];
                e.MasterDataSet["SalesAmountBox"] = strBJDYZData["XSJEYZ"];

                // These two come from the category record and not from GetBJDYZ. Like the values
                // above, they are written only while BjdFactorBox is empty, so later calls reuse
                // whatever is already on the header.
                e.MasterDataSet["AdjustPriceBox"] = BJFLXXData.InvestPriceBookQuote;//是否跳转至报价单汇签列表
                e.MasterDataSet["AdjustBjdPathBox"] = BJFLXXData.InvestQuoteAcquirePath;//报价单汇签列表路径
            }
            #endregion

            //获取列表中的动态列头
            InitGrid(e.MasterDataSet["CategoryCombo"].Trim(), SalesDecimalPlaces, e.MasterDataSet["BjdFactorBox"].Trim(), e.MasterDataSet["txtYZWPIDList"].Trim(),
                     e.MasterDataSet["AdjustPriceBox"].Trim(), e.MasterDataSet["AdjustBjdPathBox"].Trim(), e.MasterDataSet["txtReadOnlyYZ"].Trim(),
                     e.MasterDataSet["txtZDWPIDList"].Trim(),e.MasterDataSet["ApprovalFactorIdBox"].Trim(),strJSLMData);


            // XLXHID and XLGGID together decide whether the XLBZID and DYDJID lists are filtered
            // by the row's model data. If either is empty, those branches fall back to listing the
            // master tables XLBZ or XLDYDJB with no row filter.
            string strXLXHID = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
            string strXLGGID = e.RowData["XLXSBJDMX_XLGGID"].ToString().Trim();
            // The cell may hold "id|name". Only the text before the first '|' is kept, so
            // "B01|abc" gives "B01", and a value with no '|' is kept whole. strXLBZ is used by the
            // DYDJID branch and strYWLX by the XLBZID branch, each as the row's current value of
            // the other column.
            string strXLBZ = e.RowData["XLXSBJDMX_XLBZID"].ToString().Trim().Split('|')[0].Trim();
            string strYWLX = e.RowData["XLXSBJDMX_DYDJID"].ToString().Trim().Split('|')[0].Trim();
            // When jgfid is non-empty, each branch appends it to the comma-joined JGBID list that
            // filters XLXSJGBMX rows.
            string jgfid = XLBJDUtils.GetJGFID(e.MasterDataSet["QuoteDate"].Trim());//获取根据日期获取报价单价格方案
            string pBJDID = e.MasterDataSet["txtBJDID"].Trim();
            // flag records which table produced dsData: 1 for XLXSCLQD and 2 for XLXSJGBMX. That
            // choice picks the column name passed to LoadProductValues. Later, 3 marks that at
            // least one matched row is missing from lstXLBZID.
            int flag = 0;
            // In the XLBZID and DYDJID branches this list holds what LoadProductValues returns.
            // The JLDW branch reuses it to hold unit names.
            List<string> lstXLBZID = new List<string>();
            lstXLBZID.Clear();
            // The three EventFieldName checks are separate ifs. Because they compare one field
            // name against three different strings, a call runs at most one branch.
            if (e.EventFieldName == "XLXSBJDMX_XLBZID")
            {

                //为标准下拉列表元素赋值
                DataSet dsData = new DataSet();
                TDatabase DB = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder tsql = new SqlBuilder(DB);
                // An empty option value skips the pre-filter below, which leaves xlbzsql empty so
                // that no XLBZID restriction is added to the later queries.
                string XLBZ_yl = base.GetOption(100860000, "BJU044");
                string xlbzsql = string.Empty;
                if (!XLBZ_yl.Equals("") && !strXLXHID.Equals("") && !strXLGGID.Equals(""))
                {
                    List<string> xlbzlist = new List<string>();
                    tsql.Clear();
                    // Collects every distinct XLBZID listed in XLXSCLQD for this model and spec,
                    // each with its GCLIST. Here XLGGID is compared with XLXSCLQD_XLGGID directly,
                    // without the '*' to '×' replacement used in the later queries.
                    tsql.Add("select distinct XLXSCLQD_XLBZID,XLGYFL_GCLIST from XLXSCLQD \r\n" +
                             "                              left join XLJGCZBML on XLXSCLQD_JGCZBID=XLJGCZBML_JGCZBID \r\n" +
                             "                              left join XLGYFL on XLGYFL_GYFLBM=XLJGCZBML_GYFLBM \r\n" +
                             "                              where XLXSCLQD_WPID='ZZZZ' and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID ");
                    tsql.ParamByName("pXLXHID").Value = strXLXHID;
                    tsql.ParamByName("pXLGGID").Value = strXLGGID;

                    DataSet clqdlist = DB.OpenDataSet(tsql);
                    for (int i = 0; i < clqdlist.Tables[0].Rows.Count; i++)
                    {
                        string strXLBZID = clqdlist.Tables[0].Rows[i]["XLXSCLQD_XLBZID"].ToString().Trim();
                        string strXLGGIDList = clqdlist.Tables[0].Rows[i]["XLGYFL_GCLIST"].ToString().Trim();
                        // An empty GCLIST admits the XLBZID. Otherwise the option value must be
                        // one whole entry of the comma list. For example, GCLIST "A,B" and option
                        // "B" give ",A,B," containing ",B,", but option "A,B2"-style partial text
                        // such as "B2" against "A,B" does not match.
                        if (strXLGGIDList.Equals("") || ("," + strXLGGIDList + ",").Contains("," + XLBZ_yl + ","))
                        {
                            // xlbzlist removes duplicates, so each XLBZID appears once in the IN
                            // list. Single quotes inside an id are doubled before it is wrapped in
                            // quotes, which builds text such as 'X1','X2'.
                            if (!xlbzlist.Contains(strXLBZID))
                            {
                                xlbzlist.Add(strXLBZID);
                                if (xlbzsql.Equals(""))
                                    xlbzsql += string.Format("'{0}'", strXLBZID.Replace("'", "''"));
                                else xlbzsql += string.Format(",'{0}'", strXLBZID.Replace("'", "''"));
                            }
                        }
                    }
                    // When no row passed the GCLIST test, xlbzsql stays empty and the later
                    // queries are not restricted. When it is non-empty, XLBZ rows with
                    // XLBZ_DZSC='Y' are still admitted alongside the listed ids.
                    if (!xlbzsql.Equals(""))
                        xlbzsql = " and (XLBZ_DZSC='Y' or XLBZ_XLBZID in (" + xlbzsql + "))";
                }
                tsql.Clear();
                if (!strXLXHID.Equals("") && !strXLGGID.Equals(""))
                {
                    string BJDXX_JGBID = "";
                    // Builds the JGBID list from the header. For example, "J1" and "C2" give
                    // "J1,C2", and "J1" with an empty ClassIdList gives "J1," trimmed to "J1". Two
                    // empty values give "," trimmed to "". jgfid is then appended with a comma, or
                    // used alone when the list is empty.
                    BJDXX_JGBID = e.MasterDataSet["InstitutionCombo"].Trim() + "," + e.MasterDataSet["ClassIdList"].Trim();
                    BJDXX_JGBID = BJDXX_JGBID.TrimEnd(',');
                    if (!jgfid.Equals(""))
                    {
                        if (!BJDXX_JGBID.Equals(""))
                        {
                            BJDXX_JGBID = BJDXX_JGBID + "," + jgfid;
                        }
                        else
                        {
                            BJDXX_JGBID = jgfid;
                        }
                    }
                    // With QuoteProductAuxCalc "1", XLXSCLQD is tried first and XLXSJGBMX is the
                    // fallback. With any other value, including empty, the order is reversed in
                    // the else branch.
                    if (BJFLXXData.QuoteProductAuxCalc.Equals("1"))
                    {
                        flag = 1;
                        tsql.Clear();
                        //获取是成品的标准
                        tsql.Add(" select  a.XLXSCLQD_XLBZID,a.XLBZ_XLBZLXMC,a.PX from ");
                        tsql.Add("   ( ");
                        tsql.Add("       SELECT DISTINCT XLXSCLQD_XLBZID,XLBZ_XLBZLXMC, ");
                        // Every XLBZ_DZSC='Y' row is given the largest XLBZ_PX among DZSC rows,
                        // with 0 when there are none. As a result those rows sort together within
                        // their PX group.
                        tsql.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                        tsql.Add("       0 as PX FROM XLXSCLQD");
                        tsql.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                        tsql.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID ");
                        // A matched XLBZID is kept if its id is shorter than 10 characters, or if
                        // it appears in the XLXSBJYLZDMX lines of a XLXSBJYLZD record for this
                        // quote's BJDID. The optional xlbzsql filter also applies.
                        tsql.Add("       WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' " + xlbzsql);
                        tsql.Add("       and (len(XLBZ_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                        tsql.Add("       where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLBZ_XLBZID))");
                        tsql.Add("   UNION ALL ");
                        tsql.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX,1 as PX ");
                        tsql.Add("        FROM XLBZ");
                        // The second part takes XLBZ rows that have no XLXSCLQD match for this
                        // model and spec. The closing condition keeps only ids shorter than 10
                        // characters, so longer ids can appear only through the first part.
                        tsql.Add("       WHERE 1=1 and not exists(select 1 from XLXSCLQD left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID where XLXSCLQD_XLBZID= XLBZ_XLBZID ");
                        tsql.Add("        and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                        tsql.Add("   ) ");
                        tsql.Add("       and len(XLBZ_XLBZID) <10 " + xlbzsql);
                        tsql.Add("   ) a ");
                        // PX orders matched rows before unmatched ones. Within each group, the
                        // adjusted XLBZ_PX and then the id give a stable order.
                        tsql.Add("   order by PX,a.XLBZ_PX,a.XLXSCLQD_XLBZID ");
                        tsql.ParamByName("pXLXHID").Value = strXLXHID;
                        // The spec is compared with XLXSBJXLGGTHB_XLGGIDCH after '*' is replaced
                        // by '×'. The XLXSBJXLGGTHB join maps the table's XLGGID to that form.
                        tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');
                        tsql.ParamByName("pBJDID").Value = pBJDID;

                        dsData = DB.OpenDataSet(tsql);
                        // Because rows are sorted by PX, a first row with PX "1" means no row
                        // matched in XLXSCLQD. The same union is then run against XLXSJGBMX, and
                        // flag becomes 2. Column index 2 is the outer PX column.
                        if (dsData.Tables[0].Rows.Count > 0)
                            if (dsData.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                flag = 2;
                                tsql.Clear();
                                tsql.Add(" select  a.XLXSJGBMX_XLBZID,a.XLBZ_XLBZLXMC,a.PX from   ");
                                tsql.Add("   ( ");
                                tsql.Add("       SELECT DISTINCT XLXSJGBMX_XLBZID,XLBZ_XLBZLXMC, ");
                                tsql.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                                tsql.Add("       0 as PX FROM XLXSJGBMX ");
                                tsql.Add("       LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX1 on XLXSBJXLGGTHB_MX1.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                                tsql.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                                tsql.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX1.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID " + xlbzsql);
                                // XLXSJGBMX rows are also limited by the JGBID list built above,
                                // through the condition CMISproDataBase.GetWhereEqual returns for
                                // XLXSJGBMX_JGBID. The same condition is repeated inside the
                                // not-exists part so that both halves agree on what counts as
                                // matched.
                                tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                                tsql.Add("       and (len(XLBZ_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                                tsql.Add("       where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLBZ_XLBZID))");
                                tsql.Add("   UNION ALL ");
                                tsql.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, 1 as PX  ");
                                tsql.Add("       FROM XLBZ ");
                                tsql.Add("       WHERE 1=1 and not exists(select 1 from XLXSJGBMX left join XLXSBJXLGGTHB XLXSBJXLGGTHB_MX1N on XLXSBJXLGGTHB_MX1N.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID where XLXSJGBMX_XLBZID= XLBZ_XLBZID   ");
                                tsql.Add("        and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX1N.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                                tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                                tsql.Add("   ) ");
                                tsql.Add("       and len(XLBZ_XLBZID) <10 " + xlbzsql);
                                tsql.Add("   ) a ");
                                tsql.Add("   order by PX,a.XLBZ_PX,a.XLXSJGBMX_XLBZID ");
                                tsql.ParamByName("pXLXHID").Value = strXLXHID;
                                tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');
                                tsql.ParamByName("pBJDID").Value = pBJDID;

                                dsData = DB.OpenDataSet(tsql);
                            }

                    }
                    else
                    {
                        // Mirror of the branch above. XLXSJGBMX is queried first with the JGBID
                        // condition, and XLXSCLQD is used only when its first row shows PX "1".
                        flag = 2;
                        tsql.Clear();
                        tsql.Add(" select  a.XLXSJGBMX_XLBZID,a.XLBZ_XLBZLXMC,a.PX from   ");
                        tsql.Add("   ( ");
                        tsql.Add("       SELECT DISTINCT XLXSJGBMX_XLBZID,XLBZ_XLBZLXMC, ");
                        tsql.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                        tsql.Add("       0 as PX FROM XLXSJGBMX ");
                        tsql.Add("       LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX2 on XLXSBJXLGGTHB_MX2.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        tsql.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                        tsql.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX2.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID " + xlbzsql);
                        tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                        tsql.Add("       and (len(XLBZ_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                        tsql.Add("       where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLBZ_XLBZID))");
                        tsql.Add("   UNION ALL ");
                        tsql.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, 1 as PX  ");
                        tsql.Add("       FROM XLBZ ");
                        tsql.Add("       WHERE 1=1 and not exists(select 1 from XLXSJGBMX left join XLXSBJXLGGTHB XLXSBJXLGGTHB_MX2N on XLXSBJXLGGTHB_MX2N.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID where XLXSJGBMX_XLBZID= XLBZ_XLBZID   ");
                        tsql.Add("        and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX2N.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                        tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                        tsql.Add("   ) ");
                        tsql.Add("       and len(XLBZ_XLBZID) <10 " + xlbzsql);
                        tsql.Add("   ) a ");
                        tsql.Add("   order by PX,a.XLBZ_PX,a.XLXSJGBMX_XLBZID ");
                        tsql.ParamByName("pXLXHID").Value = strXLXHID;
                        tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');
                        tsql.ParamByName("pBJDID").Value = pBJDID;

                        dsData = DB.OpenDataSet(tsql);
                        // The fallback test works as above: a leading PX "1" row means the
                        // XLXSJGBMX query had no match, so the list is rebuilt from XLXSCLQD and
                        // flag becomes 1.
                        if (dsData.Tables[0].Rows.Count > 0)
                            if (dsData.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                flag = 1;
                                tsql.Clear();
                                tsql.Add(" select  a.XLXSCLQD_XLBZID,a.XLBZ_XLBZLXMC,a.PX from ");
                                tsql.Add("   ( ");
                                tsql.Add("       SELECT DISTINCT XLXSCLQD_XLBZID,XLBZ_XLBZLXMC, ");
                                tsql.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                                tsql.Add("       0 as PX FROM XLXSCLQD");
                                tsql.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                                tsql.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID  ");
                                tsql.Add("       WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' " + xlbzsql);
                                tsql.Add("       and (len(XLBZ_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                                tsql.Add("       where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLBZ_XLBZID))");
                                tsql.Add("   UNION ALL ");
                                tsql.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, 1 as PX  ");
                                tsql.Add("       FROM XLBZ ");
                                tsql.Add("       WHERE 1=1 and not exists(select 1 from XLXSCLQD left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID where XLXSCLQD_XLBZID= XLBZ_XLBZID ");
                                tsql.Add("        and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                                tsql.Add("   ) ");
                                tsql.Add("       and len(XLBZ_XLBZID) <10 " + xlbzsql);
                                tsql.Add("   ) a ");
                                tsql.Add("   order by PX,a.XLBZ_PX,a.XLXSCLQD_XLBZID ");
                                tsql.ParamByName("pXLXHID").Value = strXLXHID;
                                tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');
                                tsql.ParamByName("pBJDID").Value = pBJDID;

                                dsData = DB.OpenDataSet(tsql);
                            }
                    }
                    // Items are cleared before refilling. When the final query returns no rows,
                    // the drop-down stays empty and no blank item is added.
                    e.DropDownItems.Clear();
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        //设置可选择空值
                        if (base.CheckModule("102579008"))
                        {
                            // The blank choice is offered only when CheckModule reports this
                            // module code as enabled. It always comes first in the list.
                            e.DropDownItems.Add(new ListItem("", ""));
                        }
                        // LoadProductValues is given the row's DYDJID value and a column name on
                        // the table that produced dsData. The column name is the one whose value
                        // is passed. If strYWLX is empty, lstXLBZID stays empty and every matched
                        // row is tagged "(*)".
                        if (!strYWLX.Equals(""))
                        {
                            if (1 == flag)
                            {
                                lstXLBZID = LoadProductValues(strXLXHID, strXLGGID, strYWLX, BJDXX_JGBID, "XLXSCLQD_DYDJID");
                            }
                            else if (2 == flag)
                            {
                                lstXLBZID = LoadProductValues(strXLXHID, strXLGGID, strYWLX, BJDXX_JGBID, "XLXSJGBMX_DYDJID");
                            }
                        }
                        // flag is reset so that the test for 3 below cannot be confused by the 1
                        // or 2 left from choosing the table.
                        flag = 0;
                        // Labels are "id|name". PX 0 rows get "(*)" and PX 1 rows get no suffix.
                        // The stored value is always the bare id.
                        if (lstXLBZID.Count == 0)
                        {
                            for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                            {
                                if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                {
                                    e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "|" + dsData.Tables[0].Rows[i][1].ToString().Trim() + "(*)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                }
                                else
                                {
                                    e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "|" + dsData.Tables[0].Rows[i][1].ToString().Trim(), dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                }
                            }
                        }
                        else
                        {
                            // Looks for a matched (PX 0) row whose id is not in lstXLBZID. If
                            // every matched row is in the list, flag stays 0 and the plain
                            // labeling below is used. For example, rows A(0), B(0), C(1) with list
                            // {A,B,X} give A(*), B(*), C.
                            for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                            {
                                if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                {
                                    if (!lstXLBZID.Contains(dsData.Tables[0].Rows[i][0].ToString().Trim()))
                                    {
                                        flag = 3;
                                        break;
                                    }
                                }
                            }
                            // With rows A(0), B(0), C(1) and list {A}, B is missing, so the output
                            // is A|..(**), then B|..(*), then C|... Matched rows found in the list
                            // are moved to the top. The rest keep query order.
                            if (flag == 3)
                            {
                                // First pass: only matched rows whose id is in lstXLBZID, labeled
                                // "(**)".
                                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                {
                                    if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        if (lstXLBZID.Contains(dsData.Tables[0].Rows[i][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "|" + dsData.Tables[0].Rows[i][1].ToString().Trim() + "(**)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                        }
                                    }
                                }
                                // Second pass: matched rows not in the list get "(*)", and
                                // unmatched rows are added without a suffix. This keeps each row
                                // exactly once overall.
                                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                {
                                    if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        if (!lstXLBZID.Contains(dsData.Tables[0].Rows[i][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "|" + dsData.Tables[0].Rows[i][1].ToString().Trim() + "(*)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                        }
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "|" + dsData.Tables[0].Rows[i][1].ToString().Trim(), dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                {
                                    if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "|" + dsData.Tables[0].Rows[i][1].ToString().Trim() + "(*)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "|" + dsData.Tables[0].Rows[i][1].ToString().Trim(), dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    // Reached when the row lacks XLXHID or XLGGID. All XLBZ rows are listed with
                    // the same length-or-quote rule as above, and the xlbzsql filter is not
                    // applied.
                    tsql.Clear();
                    tsql.Add(" select XLBZ_XLBZID,XLBZ_XLBZLXMC, ");
                    tsql.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX ");
                    tsql.Add("   from XLBZ ");
                    tsql.Add("   where 1=1    and (len(XLBZ_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                    tsql.Add("       where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLBZ_XLBZID))");
                    // Ordering by XLBZ_DZSC first places rows grouped by that flag's value before
                    // XLBZ_PX and the id are applied.
                    tsql.Add("  order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID");
                    tsql.ParamByName("pBJDID").Value = pBJDID;

                    dsData = DB.OpenDataSet(tsql);
                    e.DropDownItems.Clear();
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        //设置可选择空值
                        if (base.CheckModule("102579008"))
                        {
                            e.DropDownItems.Add(new ListItem("", ""));
                        }
                        // Labels here carry no "(*)" marker, since no row was matched against a
                        // model or spec.
                        for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                            e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i]["XLBZ_XLBZID"].ToString().Trim() + '|' +
                                                             dsData.Tables[0].Rows[i]["XLBZ_XLBZLXMC"].ToString().Trim(), dsData.Tables[0].Rows[i]["XLBZ_XLBZID"].ToString().Trim()));
                    }

                }

            }
            // Builds the DYDJID list with the same table choice, fallback and marking scheme as
            // the XLBZID branch. Labels are the bare DYDJID without a name, and no blank item is
            // offered.
            if (e.EventFieldName == "XLXSBJDMX_DYDJID")
            {
                //为导引下拉列表元素赋值
                DataSet dsData = new DataSet();
                TDatabase DB = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder tsql = new SqlBuilder(DB);
                if (!strXLXHID.Equals("") && !strXLGGID.Equals(""))
                {
                    // The JGBID list is built the same way as in the XLBZID branch:
                    // InstitutionCombo and ClassIdList joined, the trailing comma trimmed, and
                    // jgfid appended.
                    string BJDXX_JGBID = "";
                    BJDXX_JGBID = e.MasterDataSet["InstitutionCombo"].Trim() + "," + e.MasterDataSet["ClassIdList"].Trim();
                    BJDXX_JGBID = BJDXX_JGBID.TrimEnd(',');
                    if (!jgfid.Equals(""))
                    {
                        if (!BJDXX_JGBID.Equals(""))
                        {
                            BJDXX_JGBID = BJDXX_JGBID + "," + jgfid;

                        }
                        else
                        {
                            BJDXX_JGBID = jgfid;
                        }
                    }
                    if (BJFLXXData.QuoteProductAuxCalc.Equals("1"))
                    {
                        flag = 1;
                        tsql.Clear();
                        // The first part returns DYDJIDs used by XLXSCLQD rows with WPID 'ZZZZ'
                        // for this model and spec, tagged PX 0. The second part returns XLDYDJB
                        // rows with no such match, tagged PX 1.
                        tsql.Add(" select a.XLXSCLQD_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                        tsql.Add("   ( ");
                        tsql.Add("       SELECT DISTINCT XLXSCLQD_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSCLQD ");
                        tsql.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSCLQD_DYDJID  ");
                        tsql.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID  ");
                        tsql.Add("       WHERE 1=1 and XLXSCLQD_WPID = 'ZZZZ' ");
                        tsql.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID ");
                        tsql.Add("     UNION ALL ");
                        tsql.Add("       SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB ");
                        // Only the unmatched (PX 1) part excludes rows whose XLDYDJB_TYBZ is 'Y'.
                        // A null TYBZ counts as not 'Y' because of the isnull default.
                        tsql.Add("       WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");
                        tsql.Add("       and not exists(select 1 from XLXSCLQD left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID where XLXSCLQD_DYDJID= XLDYDJB_DYDJID  ");
                        tsql.Add("       and XLXSCLQD_WPID = 'ZZZZ'");

                        tsql.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID ");
                        tsql.Add("           ) ");
                        tsql.Add("    ) a ");
                        // Sorting by PX and then XLDYDJB_XH puts matched rows first, each group in
                        // XH order. This ordering is what makes the Rows[0] check below valid.
                        tsql.Add("    ORDER BY PX,XLDYDJB_XH ");
                        tsql.ParamByName("pXLXHID").Value = strXLXHID;
                        tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');

                        dsData = DB.OpenDataSet(tsql);
                        // A first row with PX "1" means XLXSCLQD had no match for this model and
                        // spec, so XLXSJGBMX is queried instead and flag becomes 2.
                        if (dsData.Tables[0].Rows.Count > 0)
                            if (dsData.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                flag = 2;
                                tsql.Clear();
                                tsql.Add("  select a.XLXSJGBMX_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                                tsql.Add("   ( ");
                                tsql.Add("       SELECT DISTINCT XLXSJGBMX_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSJGBMX  ");
                                tsql.Add("      LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX3 on XLXSBJXLGGTHB_MX3.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                                tsql.Add("      LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSJGBMX_DYDJID  ");
                                tsql.Add("       WHERE 1=1 ");
                                tsql.Add("        and XLXSJGBMX_XLXHID= :pXLXHID and XLXSBJXLGGTHB_MX3.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID");
                                // The JGBID condition limits the matched XLXSJGBMX rows. It is
                                // repeated in the not-exists part, so a DYDJID matched under
                                // another JGBID still appears as unmatched.
                                tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                                tsql.Add("     UNION ALL ");
                                tsql.Add("      SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB  ");
                                tsql.Add("        WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");//不显示停用的导引
                                tsql.Add("       and not exists(select 1 from XLXSJGBMX left join XLXSBJXLGGTHB XLXSBJXLGGTHB_MX3N on XLXSBJXLGGTHB_MX3N.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID where XLXSJGBMX_DYDJID= XLDYDJB_DYDJID  ");
                                tsql.Add("       and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX3N.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                                tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                                tsql.Add("           ) ");
                                tsql.Add("    ) a ");
                                tsql.Add("    ORDER BY PX,XLDYDJB_XH ");
                                tsql.ParamByName("pXLXHID").Value = strXLXHID;
                                tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');

                                dsData = DB.OpenDataSet(tsql);
                            }
                    }
                    else
                    {
                        // Mirror branch: XLXSJGBMX is queried first, and XLXSCLQD is used only
                        // when no XLXSJGBMX row matched.
                        flag = 2;
                        tsql.Clear();
                        tsql.Add("  select a.XLXSJGBMX_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                        tsql.Add("   ( ");
                        tsql.Add("       SELECT DISTINCT XLXSJGBMX_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSJGBMX  ");
                        tsql.Add("      LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX4 on XLXSBJXLGGTHB_MX4.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        tsql.Add("      LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSJGBMX_DYDJID  ");
                        tsql.Add("       WHERE 1=1 ");
                        tsql.Add("        and XLXSJGBMX_XLXHID= :pXLXHID and XLXSBJXLGGTHB_MX4.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID");
                        tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                        tsql.Add("     UNION ALL ");
                        tsql.Add("      SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB  ");
                        tsql.Add("        WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");
                        tsql.Add("       and not exists(select 1 from XLXSJGBMX left join XLXSBJXLGGTHB XLXSBJXLGGTHB_MX4N on XLXSBJXLGGTHB_MX4N.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID where XLXSJGBMX_DYDJID= XLDYDJB_DYDJID  ");
                        tsql.Add("       and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX4N.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                        tsql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", BJDXX_JGBID));
                        tsql.Add("           ) ");
                        tsql.Add("    ) a ");
                        tsql.Add("    ORDER BY PX,XLDYDJB_XH ");
                        tsql.ParamByName("pXLXHID").Value = strXLXHID;
                        tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');

                        dsData = DB.OpenDataSet(tsql);
                        if (dsData.Tables[0].Rows.Count > 0)
                            if (dsData.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                flag = 1;
                                tsql.Clear();
                                tsql.Add(" select a.XLXSCLQD_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                                tsql.Add("   ( ");
                                tsql.Add("       SELECT DISTINCT XLXSCLQD_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSCLQD ");
                                tsql.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSCLQD_DYDJID  ");
                                tsql.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID  ");
                                tsql.Add("       WHERE 1=1 and XLXSCLQD_WPID = 'ZZZZ' ");
                                tsql.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID ");
                                tsql.Add("     UNION ALL ");
                                tsql.Add("       SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB ");
                                tsql.Add("       WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");
                                tsql.Add("       and not exists(select 1 from XLXSCLQD left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID where XLXSCLQD_DYDJID= XLDYDJB_DYDJID  ");
                                tsql.Add("       and XLXSCLQD_WPID = 'ZZZZ'");

                                tsql.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID ");
                                tsql.Add("           ) ");
                                tsql.Add("    ) a ");
                                tsql.Add("    ORDER BY PX,XLDYDJB_XH ");
                                tsql.ParamByName("pXLXHID").Value = strXLXHID;
                                tsql.ParamByName("pXLGGID").Value = strXLGGID.Replace('*', '×');

                                dsData = DB.OpenDataSet(tsql);
                            }
                    }

                    // Unlike the XLBZID branch, items are not cleared here, and no blank choice is
                    // added before the rows.
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        // The row's XLBZID (strXLBZ) is passed to LoadProductValues with the
                        // XLBZID column of the table that produced dsData. When strXLBZ is empty,
                        // lstXLBZID stays empty.
                        if (!strXLBZ.Equals(""))
                        {
                            if (1 == flag)
                            {
                                lstXLBZID = LoadProductValues(strXLXHID, strXLGGID, strXLBZ, BJDXX_JGBID, "XLXSCLQD_XLBZID");
                            }
                            else if (2 == flag)
                            {
                                lstXLBZID = LoadProductValues(strXLXHID, strXLGGID, strXLBZ, BJDXX_JGBID, "XLXSJGBMX_XLBZID");
                            }
                        }
                        // flag is still 1 or 2 at this point, so only the scan below can set it to
                        // 3. Matched rows get "(*)" and unmatched rows are shown bare.
                        if (lstXLBZID.Count == 0)
                        {
                            for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                            {
                                if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                {
                                    e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "(*)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                }
                                else
                                {
                                    e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim(), dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                }
                            }
                        }
                        else
                        {
                            // flag becomes 3 only when some matched DYDJID is not in lstXLBZID. If
                            // all matched rows are listed, the output is the same as with an empty
                            // list.
                            for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                            {
                                if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                {
                                    if (!lstXLBZID.Contains(dsData.Tables[0].Rows[i][0].ToString().Trim()))
                                    {
                                        flag = 3;
                                        break;
                                    }
                                }
                            }
                            // Matched DYDJIDs found in lstXLBZID are listed first with "(**)". The
                            // second pass adds the other matched rows with "(*)" and the unmatched
                            // rows with no suffix.
                            if (flag == 3)
                            {
                                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                {
                                    if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        if (lstXLBZID.Contains(dsData.Tables[0].Rows[i][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "(**)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                        }
                                    }
                                }
                                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                {
                                    if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        if (!lstXLBZID.Contains(dsData.Tables[0].Rows[i][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "(*)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                        }
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim(), dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                {
                                    if (dsData.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim() + "(*)", dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i][0].ToString().Trim(), dsData.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                }
                            }
                        }
                    }

                }
                else
                {
                    // With no model or spec, every XLDYDJB row whose TYBZ is not 'Y' is listed in
                    // XH order, with no marker.
                    tsql.Clear();
                    tsql.Add(" select distinct XLDYDJB_DYDJID,XLDYDJB_XH from XLDYDJB where isnull(XLDYDJB_TYBZ,' ')<>'Y' order by XLDYDJB_XH ");
                    dsData = DB.OpenDataSet(tsql);
                    if (dsData.Tables[0].Rows.Count > 0)
                        for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                            e.DropDownItems.Add(new ListItem(dsData.Tables[0].Rows[i]["XLDYDJB_DYDJID"].ToString().Trim(), dsData.Tables[0].Rows[i]["XLDYDJB_DYDJID"].ToString().Trim()));
                }
            }


            // Builds the unit list from the configured units plus any units found on the header
            // institution's XLXSJGBMX rows.
            if (e.EventFieldName == "XLXSBJDMX_JLDW")
            {
                lstXLBZID.Clear();
                e.DropDownItems.Clear();
                // The comma-split drops empty entries, so "M,,Km," yields M and Km.
                string JLDWS = XLBJDUtils.GetJLDWS();
                string[] arrJLDWS = JLDWS.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arrJLDWS.Length; i++)
                {
                    lstXLBZID.Add(arrJLDWS[i]);
                }
                // The four listed units are added first, in this fixed order, whenever configured.
                // For example, "Km,盘,M" gives M, Km, 盘.
                if (lstXLBZID.Contains("M")) e.DropDownItems.Add(new ListItem("M"));
                if (lstXLBZID.Contains("Km")) e.DropDownItems.Add(new ListItem("Km"));
                if (lstXLBZID.Contains("米")) e.DropDownItems.Add(new ListItem("米"));
                if (lstXLBZID.Contains("千米")) e.DropDownItems.Add(new ListItem("千米"));
                // Other configured units follow in configured order. A unit repeated in the
                // configured text is added once per occurrence here, while the four fixed ones are
                // added once each.
                foreach (string strJLDW in lstXLBZID)
                {
                    if (!strJLDW.Equals("M") && !strJLDW.Equals("Km") && !strJLDW.Equals("米") && !strJLDW.Equals("千米"))
                        e.DropDownItems.Add(new ListItem(strJLDW));
                }

                DataSet dsData = new DataSet();
                TDatabase DB = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder tsql = new SqlBuilder(DB);
                tsql.Clear();
                tsql.Add(" select distinct XLXSJGBMX_JLDW from XLXSJGBMX ");
                tsql.Add(" where 1=1  and XLXSJGBMX_JGBID = :pJGBID");
                // Only InstitutionCombo is used here, not the combined JGBID list or jgfid that
                // the other branches use.
                tsql.ParamByName("pJGBID").Value = e.MasterDataSet["InstitutionCombo"].Trim();
                dsData = DB.OpenDataSet(tsql);
                if (dsData.Tables[0].Rows.Count > 0)
                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                    {
                        string strJLDW = dsData.Tables[0].Rows[i]["XLXSJGBMX_JLDW"].ToString().Trim();
                        // Units already in the configured list are skipped. The query's distinct
                        // keeps each remaining unit once, although matching uses Trim, so units
                        // that differ only by spaces can still both appear.
                        if (lstXLBZID.Contains(strJLDW)) continue;
                        e.DropDownItems.Add(new ListItem(strJLDW));
                    }
            }
            
        }
		#endregion
    }
}
