/*
 * Builds a per-product material list from the quote's cost table and exports it as an .xlsx
 * download. It also recalculates a detail line's quoted price and the amounts and rates derived
 * from it, handles the detail-operation menu, and runs several single-row lookups against the
 * DBERP database. GetCLQDTable groups the cost rows by a six-part key, and ExportQuoteMaterialCost
 * splits that key back apart to fill the sheet. The sheet is written to a temp file, and the
 * browser fetches it through a hidden iframe. The three CalcRow overloads share one core that
 * reads fields through an accessor delegate, applies factors through GetTYZZ and
 * dicValueContained, and stores the selected category's settings in the bidCategory field.
 * btnMXOper_DropDown creates the menu keys that btnMXOper_MenuItemClick switches on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using BraraRia.N_MISPRO;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.MISPROAS;
using BraraRia.N_MISPRO.Utility;
using System.Linq;


namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单主表信息
    /// </summary>
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
    {
        /// <summary>
        /// 获取材料清单表
        /// </summary>
        /// <returns>key为报价产品|系列型号|系列规格|系列标准|电压等级|显示序号,value为表体信息</returns>
        private Dictionary<string, Dictionary<string, XLCLQDLEntity>> GetCLQDTable()
        {
            // 取数据明细
            DataSet dsSource = GetCLCBTable(txtBJDID.Text.Trim());

            // 取材料名称
            Dictionary<string, string> dicCLMC = GetCLMCDic();

            // 存放返回值
            Dictionary<string, Dictionary<string, XLCLQDLEntity>> dicCLQDT = new Dictionary<string, Dictionary<string, XLCLQDLEntity>>();
            // The dictionary is recreated with the row count as its initial capacity, which only
            // sizes its storage; with no rows the empty dictionary from above is returned.
            if (dsSource.Tables[0].Rows.Count > 0)
            {
                dicCLQDT = new Dictionary<string, Dictionary<string, XLCLQDLEntity>>(dsSource.Tables[0].Rows.Count);
            }

            // Column positions are looked up once, outside the row loop, so the query must return
            // all six detail columns; a missing one gives -1, and indexing a row with -1 throws.
            int nXH = dsSource.Tables[0].Columns.IndexOf("XLXSBJDMX_BJCP");
            int nXLXHID = dsSource.Tables[0].Columns.IndexOf("XLXSBJDMX_XLXHID");
            int nXLGGID = dsSource.Tables[0].Columns.IndexOf("XLXSBJDMX_XLGGID");
            int nXLBZID = dsSource.Tables[0].Columns.IndexOf("XLXSBJDMX_XLBZID");
            int nDYDJ = dsSource.Tables[0].Columns.IndexOf("XLXSBJDMX_DYDJID");
            int nXSSXID = dsSource.Tables[0].Columns.IndexOf("XLXSBJDMX_XSSX");

            StringBuilder sbTempKey = new StringBuilder(100);
            for (int i = 0; i < dsSource.Tables[0].Rows.Count; i++)
            {
                DataRow dr = dsSource.Tables[0].Rows[i];
                // Setting Length to 0 empties the shared builder so each row's key starts fresh,
                // without allocating a new builder per row.
                sbTempKey.Length = 0;
                // The key joins the six values in this fixed order with '|', e.g.
                // "P1|X2|G3|B4|D5|7". ExportQuoteMaterialCost splits on '|' by position, so none
                // of these values may itself contain '|'.
                sbTempKey.Append(dr[nXH].ToString().Trim()).Append("|");
                sbTempKey.Append(dr[nXLXHID].ToString().Trim()).Append("|");
                sbTempKey.Append(dr[nXLGGID].ToString().Trim()).Append("|");
                sbTempKey.Append(dr[nXLBZID].ToString().Trim()).Append("|");
                sbTempKey.Append(dr[nDYDJ].ToString().Trim()).Append("|");
                sbTempKey.Append(dr[nXSSXID].ToString().Trim());

                string sKey = sbTempKey.ToString();

                // When several rows share a key, only the first row's materials are kept; later
                // rows with the same key are skipped entirely.
                if (!dicCLQDT.ContainsKey(sKey))
                {
                    // 单行明细的材料信息
                    Dictionary<string, XLCLQDLEntity> dicSingleRow = new Dictionary<string, XLCLQDLEntity>(80);

                    // The cost table has 80 numbered material slots per row, each with a quantity,
                    // price and ID column suffixed 01 to 80.
                    for (int j = 1; j <= 80; j++)
                    {
                        // Two-digit slot suffix, e.g. j = 7 gives "07", producing
                        // XLXSBJDCLCB_CLSL07, XLXSBJDCLCB_CLDJ07 and XLXSBJDCLCB_CLID07.
                        string sG = j.ToString().PadLeft(2, '0');
                        string sCLSL = "XLXSBJDCLCB_CLSL" + sG;
                        string sCLDJ = "XLXSBJDCLCB_CLDJ" + sG;
                        string sCLID = "XLXSBJDCLCB_CLID" + sG;

                        double dCLSL = CMISproConvert.StrToFloat(dr[sCLSL].ToString().Trim(), 0);
                        // Slots whose quantity converts to 0 or below are treated as empty and
                        // produce no entry.
                        if (dCLSL <= 0) continue;

                        // Only the part of the ID field before the first '|' is used as the
                        // material ID, e.g. "M01|name" gives "M01".
                        string sBJCLID = dr[sCLID].ToString().Trim().Split('|')[0];

                        XLCLQDLEntity xinfo = new XLCLQDLEntity();
                        xinfo.MaterialListCode = sG;
                        xinfo.MaterialQuantity = dCLSL;
                        xinfo.MaterialPrice = CMISproConvert.StrToFloat(dr[sCLDJ].ToString().Trim(), 0);
                        // Loss rate 0 and price ratio 1 make the export's usage formula reduce to
                        // the list quantity itself.
                        xinfo.LossRate = 0;
                        xinfo.MaterialPriceRatio = 1;
                        xinfo.BJCLID = sBJCLID;
                        // The material name is filled only when GetCLMCDic knows this ID;
                        // otherwise CategoryName is left unset.
                        if (dicCLMC.ContainsKey(sBJCLID))
                            xinfo.CategoryName = dicCLMC[sBJCLID];
                        dicSingleRow.Add(sG, xinfo);
                    }

                    // A row with no positive-quantity slot adds no key, so the export never sees
                    // an empty material set.
                    if (dicSingleRow.Count > 0)
                        dicCLQDT.Add(sKey, dicSingleRow);
                }

            }

            return dicCLQDT;
        }

        /// <summary>
        /// 报价单核取材料成本
        /// </summary>
        private void ExportQuoteMaterialCost()
        {
            // 获取材料清单
            Dictionary<string, Dictionary<string, XLCLQDLEntity>> dicCLQDT = GetCLQDTable();

            DataSet ds = new DataSet();

            DataTable dt = new DataTable();
            dt.TableName = "报价单行情材料成本";

            // Column order matters: indices 0, 8, 9 and 10 here (display order, price, usage,
            // cost) are the ones given a column type below.
            dt.Columns.Add("显示序号", typeof(double));
            dt.Columns.Add("报价产品", typeof(string));
            dt.Columns.Add("型号", typeof(string));
            dt.Columns.Add("规格", typeof(string));
            dt.Columns.Add("标准", typeof(string));
            dt.Columns.Add("电压等级", typeof(string));
            dt.Columns.Add("材料编码", typeof(string));
            dt.Columns.Add("材料名称", typeof(string));
            dt.Columns.Add("材料价格(元/Kg)", typeof(double));
            dt.Columns.Add("材料用量", typeof(double));
            dt.Columns.Add("材料成本", typeof(double));

            // 避免出现同一个材料出现多个
            Dictionary<string, DataRow> dicCLMC = new Dictionary<string, DataRow>();
            // One pass per product key; each product's material rows are followed by a blank
            // separator row if any were written.
            foreach (string sCprKey in dicCLQDT.Keys)
            {
                bool hasData = false;
                // Positions 0 to 5 match the order in which GetCLQDTable built the key.
                string[] sCprKeyArr = sCprKey.Split('|');
                string sXH = sCprKeyArr[0];
                string sXLXHMC = sCprKeyArr[1];
                string sXNGGMC = sCprKeyArr[2];
                string sBZ = sCprKeyArr[3];
                string sDYDJ = sCprKeyArr[4];
                // The display order is parsed back to a number, so it drives both the numeric
                // first column and the merge key below.
                double dXSSX = CMISproConvert.StrToFloat(sCprKeyArr[5], 0);
                foreach (string sFourKey in dicCLQDT[sCprKey].Keys)
                {
                    XLCLQDLEntity xinfo = dicCLQDT[sCprKey][sFourKey];
                    // 材料用量 = 材料清单量 * (1 - 损耗) * 价格比例
                    double dCLYL = NumberUtils.RoundX(xinfo.MaterialQuantity * (1 - xinfo.LossRate / 100) * xinfo.MaterialPriceRatio, 6);
                    // Zero usage adds nothing and does not mark the product as having data.
                    if (dCLYL == 0) continue;
                    string sCLID = xinfo.BJCLID;
                    string sCLMC = xinfo.CategoryName;
                    double dCLDJ = xinfo.MaterialPrice;
                    double dCLCB = NumberUtils.RoundX(dCLDJ * dCLYL, 6);
                    // Rows merge by display order plus material ID, so the same material listed
                    // twice under one display order becomes one sheet row. Using dXSSX.ToString()
                    // means "3" and "3.0" produce the same key.
                    string sKey = dXSSX.ToString() + "|" + sCLID;
                    // On a merge, the first row's product, model, spec and name stay; only usage,
                    // cost and price change.
                    if (dicCLMC.ContainsKey(sKey))
                    {
                        DataRow drfind = dicCLMC[sKey];
                        double dOldCLYL = CMISproConvert.StrToFloat(drfind["材料用量"].ToString(), 0);
                        double dOldCLCB = CMISproConvert.StrToFloat(drfind["材料成本"].ToString(), 0);
                        drfind["材料用量"] = dOldCLYL + dCLYL;
                        drfind["材料成本"] = dOldCLCB + dCLCB;
                        // After merging, the price becomes the usage-weighted average, e.g. usage
                        // 2 and cost 20 plus usage 3 and cost 45 give usage 5, cost 65 and price
                        // 13.
                        drfind["材料价格(元/Kg)"] = NumberUtils.RoundX((dOldCLCB + dCLCB) / (dOldCLYL + dCLYL), 6);
                    }
                    else
                    {
                        DataRow dr = dt.NewRow();
                        dr["显示序号"] = dXSSX;
                        dr["报价产品"] = sXH;
                        dr["型号"] = sXLXHMC;
                        dr["规格"] = sXNGGMC;
                        dr["标准"] = sBZ;
                        dr["电压等级"] = sDYDJ;
                        dr["材料编码"] = sCLID;
                        dr["材料名称"] = sCLMC;
                        dr["材料价格(元/Kg)"] = dCLDJ;
                        dr["材料用量"] = dCLYL;
                        dr["材料成本"] = dCLCB;

                        dt.Rows.Add(dr);

                        // 加入过滤集合
                        dicCLMC.Add(sKey, dr);
                    }
                    // Set for both merged and new rows, so a product whose materials all merged
                    // into earlier rows still gets a separator row.
                    hasData = true;
                }
                if (hasData)
                {
                    // A row with no values written leaves every cell empty, which visually
                    // separates product groups in the sheet.
                    DataRow drEmp = dt.NewRow();
                    dt.Rows.Add(drEmp);
                }
            }

            ds.Tables.Add(dt);

            NpoiSheetData sheetData = new NpoiSheetData();
            sheetData.ColumnStyle = new Dictionary<string, NpoiColumnStyle>();
            NpoiColumnStyle style = new NpoiColumnStyle();
            style.DataFormat = "0;-0;;@";
            sheetData.ColumnStyle.Add("A", style);
            style.DataFormat = "0.000;-0.000;;@";
            sheetData.ColumnStyle.Add("I", style);
            style.DataFormat = "0.000000;-0.000000;;@";
            sheetData.ColumnStyle.Add("J", style);
            style.DataFormat = "0.0000;-0.0000;;@";
            sheetData.ColumnStyle.Add("K", style);

            // Columns A, I, J and K are registered with the default column type, matching the
            // numeric columns at table indices 0, 8, 9 and 10.
            sheetData.ColumnType = new Dictionary<string, NpoiColumnType>();
            string sCL = "";
            sCL = TExcelData.ColIndexToReference(0);
            sheetData.ColumnType.Add(sCL, NpoiColumnType._default);
            sCL = TExcelData.ColIndexToReference(8);
            sheetData.ColumnType.Add(sCL, NpoiColumnType._default);
            sCL = TExcelData.ColIndexToReference(9);
            sheetData.ColumnType.Add(sCL, NpoiColumnType._default);
            sCL = TExcelData.ColIndexToReference(10);
            sheetData.ColumnType.Add(sCL, NpoiColumnType._default);

            //得到excel的临时文件名称
            string sTempName = CurSession.UserId.Trim() + Guid.NewGuid().ToString() + "材料成本";
            //得到excel的临时文件路径
            string sFileName = FileService.CombineTempPath(sTempName + ".xlsx");
            // The temp name above prefixes a new GUID with the user ID, so concurrent exports get
            // distinct files. CreateExcel_XLSX_NPOI reports failure through this string, and only
            // an empty sErr leads to the download.
            string sErr = string.Empty;
            //创建临时文件
            TExcelData.CreateExcel_XLSX_NPOI(sFileName, ds, true, null, sheetData, ref sErr);
            //如果创建没有异常的话，则输出
            if (sErr.Equals(""))
            {
                //获得文件后缀名
                FileInfo fi = new FileInfo(sFileName);
                //拼接到客户端的地址
                string sExportFileName = Page.ResolveClientUrl("~") + "/N_MODEL/Dialog/TempFileDownload.ashx?TempFileName=" + fi.Name + "&FileName=" + sTempName + fi.Extension;
                //调用接口
                string sJSCode = "var JLDCDiv = document.createElement('div');" +
                                 "JLDCDiv.style.width=0;" +
                                 "JLDCDiv.style.height=0;" +
                                 "JLDCDiv.id = 'DivifrDownLoad'; " +
                                 "var ele=document.documentElement||document.body;" +
                                 "ele.appendChild(JLDCDiv);" +
                                 "var iJLDCfrm = document.createElement('iframe');" +
                                 "iJLDCfrm.id = 'iJLDCfrmDownLoad';" +
                                 "iJLDCfrm.src = '" + sExportFileName + "';" +
                                 "iJLDCfrm.style.width = 0;" +
                                 "iJLDCfrm.style.height = 0; " +
                                 "JLDCDiv.appendChild(iJLDCfrm);";

                // The script adds a zero-size div holding a zero-size iframe whose src is the
                // download handler URL with the temp file name and the display file name, so the
                // file downloads without leaving the page.
                base.AjaxRunScript("OPENJLDC", sJSCode);
            }
            else
                base.ShowMessage(sErr);
        }

        /// <summary>
        /// 判断产品是否在材料清单中存在
        /// </summary>
        /// <param name="sXLXHID">系列型号</param>
        /// <param name="sXLGGID">系列规格</param>
        /// <param name="sXLBZID">系列标准</param>
        /// <param name="sDYDJID">电压等级</param>
        /// <returns></returns>
        private bool HasCLQD(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Returns true when at least one material-list row matches all four IDs together with
            // the fixed WPID value 'ZZZZ'.
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(DB);
            sql.Clear();
            sql.Add(" select 1 from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID and XLXSCLQD_WPID='ZZZZ' ");
            // Null arguments are bound as empty strings, so they match rows whose ID column is
            // empty rather than failing.
            sql.ParamByName("pXLXHID").Value = sXLXHID ?? "";
            sql.ParamByName("pXLGGID").Value = sXLGGID ?? "";
            sql.ParamByName("pXLBZID").Value = sXLBZID ?? "";
            sql.ParamByName("pDYDJID").Value = sDYDJID ?? "";
            if (DB.OpenDataSet(sql).Tables[0].Rows.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断报价单是否已存在核取材料
        /// </summary>
        /// <param name="sBJDID">报价单ID</param>
        /// <returns></returns>
        private bool HasBJDCLHQ(string sBJDID)
        {
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(DB);
            sql.Clear();
            // "top 1" is enough because only existence matters. The menu handler uses this to
            // decide whether to send NeedUpdBJDHQCLCB.
            sql.Add(" select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:pBJDID ");
            sql.ParamByName("pBJDID").Value = sBJDID ?? "";
            return DB.OpenDataSet(sql).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 调整报价
        /// </summary>
        private void Round_TZBJ()
        {
            // The selected quote category's settings supply the material-type and decimal-place
            // parameters passed to the rounding dialog.
            PricingCategoryInfo binfo = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            // The dialog receives the quote ID, the category's material types and decimal places,
            // and the client ID of btnRefresh1.
            OpenDialogPage("../Components/N_XLXSBJ/XLBJD_BJSSWRInfo.aspx", new string[] { 
                "BJDID="+txtBJDID.Text.Trim(),"JCLLX="+binfo.QuoteBaseMaterialType,"LJJCLLX="+binfo.AccessoryMaterialType,
                "BJLJJCLLX="+binfo.QuoteAccessoryMaterialType,"CPBJMRXSWS="+binfo.ProductQuoteDecimals,"btnRefresh1="+btnRefresh1.ClientID});
        }

        /// <summary>
        /// Returns "Y" when the detail line identified by quote ID and XH resolves to a product
        /// catalog entry listed in XLXSBJDQYFB4SY1, its region's freight mode contains 3 or 4, and
        /// the quote category has an adjustment rule whose condition target is "100860071". Every
        /// other case returns "N".
        /// </summary>
        private string CheckMaterialCategoryByPayment(string sBJDID, string sXH)
        {
            TDatabase DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(DB);
            sql.Clear();
            sql.Add(" select XLXSBJD_BJFLID,case when ISNULL(A.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(B.XLXSBJXHML_CPMLID,' ') else ISNULL(A.XLXSBJXHML_CPMLID,' ') end as CPMLID from XLXSBJDMX ");
            sql.Add(" left join XLXSBJD on XLXSBJD_BJDID = XLXSBJDMX_BJDID ");
            sql.Add(" left join XLXSBJDQYFZB on XLXSBJDQYFZB_XZQHID = XLXSBJD_XZQHID ");
            // Catalog join A matches the line's voltage level, with a null level compared as ' '.
            // Join B is the catalog's blank-voltage entry; the CASE picks A's catalog ID and falls
            // back to B's when A's is blank.
            sql.Add(" left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and A.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')");
            sql.Add(" left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and B.XLXSBJXHML_DYDJID = ' ' ");
            sql.Add(" where XLXSBJDMX_BJDID = :pBJDID and XLXSBJDMX_XH = :pXH ");
            // Lines whose region freight setting contains neither '3' nor '4' return no row, so
            // the method answers "N" at once.
            sql.Add(" and (XLXSBJDQYFZB_YFJSFS like '%3%' or XLXSBJDQYFZB_YFJSFS like '%4%') ");
            sql.ParamByName("pBJDID").Value = sBJDID;
            // XH is bound as a number, so the string passed in must be numeric text for the line
            // to match.
            sql.ParamByName("pXH").Value = CMISproConvert.StrToFloat(sXH);
            DataSet wDS = DB.OpenDataSet(sql);
            if (wDS.Tables[0].Rows.Count > 0)
            {
                // Only the first returned row is used if the join yields several.
                string sBJFLID = wDS.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                string sCPMLID = wDS.Tables[0].Rows[0]["CPMLID"].ToString().Trim();
                //根据产品类型进行筛选
                sql.Clear();
                sql.Add(" select 1 from XLXSBJDQYFB4SY1 where XLXSBJDQYFB4SY1_CPMLID = :pCPMLID ");
                sql.ParamByName("pCPMLID").Value = sCPMLID;
                if (DB.OpenDataSet(sql).Tables[0].Rows.Count > 0)
                {
                    // The category's adjustment rules are scanned in display order, and the first
                    // rule with the matching target returns "Y".
                    List<AdjustmentRuleInfo> tmpList = XLBJDUtils.GetBJFLYZOrderByXSXH(sBJFLID);
                    foreach (AdjustmentRuleInfo yinfo in tmpList)
                    {
                        if (yinfo.ConditionTargetId.Equals("100860071"))
                            return "Y";
                    }
                }
            }
            return "N";
        }

        /// <summary>
        /// 根据因素编码、原重、供应商ID、物料ID、计划生成时间-->获取运输运费
        /// </summary>
        /// <param name="sYSJDID">因素编码</param>
        /// <param name="sGYSID">供应商ID</param>
        /// <param name="sYFWLID">运费物料ID</param>
        /// <param name="fZZL">原重</param>
        /// <returns>运输运费</returns>
        public static double GetYSFY(string sYSJDID, string sGYSID, string sYFWLID, double fZZL)
        {
            // A blank supplier ID returns 0 freight without touching the database.
            double itmp = 0;
            if (sGYSID.Trim().Equals(""))
            {
                return itmp;
            }
            else
            {
                //获取计划生成时间
                string sPC = "";
                TDatabase databaseERP = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder sql = new SqlBuilder(databaseERP);

                #region 获取计划时间段
                sql.Clear();
                // Picks a route that is not disabled (TYBZ not 'Y') and whose detail rows all
                // carry this node ID: at least one row has it and none has another. The left join
                // can repeat a route, but ordering by route ID and taking the first row gives the
                // lowest qualifying ID.
                sql.Add(" select YSXL_YSXLID from YSXL ");
                sql.Add(" left join YSXLMX on YSXLMX_YSXLID = YSXL_YSXLID  ");
                sql.Add(" where isnull(YSXL_TYBZ,'N') <> 'Y' ");
                sql.Add(" and exists(select 1 from YSXLMX where YSXLMX_YSXLID = YSXL_YSXLID and YSXLMX_YSJDID = :pYSXLMX_YSJDID) ");
                sql.Add(" and not exists(select 1 from YSXLMX where YSXLMX_YSXLID = YSXL_YSXLID and YSXLMX_YSJDID <> :pYSXLMX_YSJDID) ");
                sql.Add(" order by YSXL_YSXLID");
                sql.ParamByName("pYSXLMX_YSJDID").Value = sYSJDID;
                DataSet yds = databaseERP.OpenDataSet(sql);
                #endregion

                // With no qualifying route, or no matching price row below, the method returns 0.
                if (yds.Tables[0].Rows.Count > 0)
                {
                    sPC = yds.Tables[0].Rows[0][0].ToString().Trim();
                    sql.Clear();
                    sql.Add(" select CHJJJGBMX_WLJG from CHJJJGBMX ");
                    sql.Add(" left join CHJJJGB on CHJJJGB_JGBLX = CHJJJGBMX_JGBLX and CHJJJGB_JGBBH = CHJJJGBMX_JGBBH and CHJJJGB_JGBQH = CHJJJGBMX_JGBQH  ");
                    // The weight-band period ID is read from characters 21–30 of the pricing batch
                    // code, just after the 20-character route-plus-node prefix matched below.
                    sql.Add("  left join YFJZQJ on YFJZQJ_WLID = CHJJJGBMX_WLID and YFJZQJ_YFJZQH = SUBSTRING(CHJJJGBMX_JJPC,21,10) ");
                    sql.Add("  where CHJJJGBMX_JGBLX = 'YF' and CHJJJGBMX_JGBBH = :pCHJJJGBMX_JGBBH  ");
                    sql.Add("   and CHJJJGBMX_WLID =:pCHJJJGBMX_WLID and  CHJJJGBMX_JJPC like :pCHJJJGBMX_JJPC   ");
                    // The weight must fall in the band with lower bound inclusive and upper bound
                    // exclusive, e.g. weight 50 matches a 0–50 band only if its upper bound
                    // exceeds 50.
                    sql.Add("   and YFJZQJ_YFJZSX > :pZZL and YFJZQJ_YFJZXX  <= :pZZL   ");
                    // Only price tables in force now qualify, meaning the start date is on or
                    // before now and the end date is on or after now; a null end date counts as
                    // open-ended.
                    sql.Add("    and CHJJJGB_KSRQ<=:pRQ and IsNull(CHJJJGB_JSRQ,Convert(DateTime,'9999-12-31'))>=:pRQ ");
                    sql.ParamByName("pCHJJJGBMX_JGBBH").Value = sGYSID;
                    sql.ParamByName("pCHJJJGBMX_WLID").Value = sYFWLID;
                    // Route ID and node ID are each padded to 10 characters and followed by '%',
                    // e.g. "R1" and "N5" become "R1" + 8 spaces + "N5" + 8 spaces + "%", matching
                    // batch codes that start with that 20-character prefix.
                    sql.ParamByName("pCHJJJGBMX_JJPC").Value = sPC.PadRight(10, ' ') + sYSJDID.PadRight(10,' ') + "%";
                    sql.ParamByName("pZZL").Value = fZZL;
                    sql.ParamByName("pRQ").Value = DateTime.Now;

                    yds = databaseERP.OpenDataSet(sql);
                    if (yds.Tables[0].Rows.Count > 0)
                    {
                        // The first matching price row supplies the freight; any further rows are
                        // ignored.
                        itmp = CMISproConvert.StrToFloat(yds.Tables[0].Rows[0][0].ToString().Trim());
                    }
                }
                return itmp;
            }
        }

        /// <summary>
        /// 判断字典实体中是否有某个指定的值
        /// </summary>
        /// <param name="dic">字典实体</param>
        /// <param name="sValue">指定的值</param>
        /// <returns>布尔类型</returns>
        public static bool dicValueContained(Dictionary<string, string> dic, string sValue)
        {
            // Matching is by substring, not equality: a value "A,B" contains "B" and so does "AB".
            // An empty sValue matches as soon as the dictionary has any value, because every
            // string contains "".
            foreach (string sv in dic.Values)
            {
                if (sv.Contains(sValue))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 颜色的表格显示值 "颜色ID|颜色名称"(XLYSB)，没有该颜色时为空
        /// </summary>
        private string GetYSIDXX(string sXLYSID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dberp);
            // Returns "ID|name" with both parts right-trimmed, or an empty string when the color
            // ID does not exist.
            sql.Add(" select rtrim(XLYSB_XLYSID)||'|'||rtrim(XLYSB_XLYSMC) as YSXX from XLYSB where XLYSB_XLYSID=:pXLYSID ");
            sql.ParamByName("pXLYSID").Value = sXLYSID;
            DataSet ds = dberp.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0) return ds.Tables[0].Rows[0]["YSXX"].ToString().Trim(); else return "";
        }

        /// <summary>
        /// 标准的表格显示值 "标准ID|标准类型名称"(XLBZ)，没有该标准时为空
        /// </summary>
        private string GetXLBZXX(string sXLBZID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dberp);
            sql.Add(" select rtrim(XLBZ_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC) as BZXX from XLBZ where XLBZ_XLBZID=:pXLBZID ");
            sql.ParamByName("pXLBZID").Value = sXLBZID;
            DataSet ds = dberp.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0) return ds.Tables[0].Rows[0]["BZXX"].ToString().Trim(); else return "";
        }

        /// <summary>
        /// 标准描述 XLBZ_XLBZMS，没有该标准时为空
        /// </summary>
        private string GetXLBZMS(string sXLBZID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dberp);
            sql.Add(" select XLBZ_XLBZMS from XLBZ where XLBZ_XLBZID=:pXLBZID ");
            sql.ParamByName("pXLBZID").Value = sXLBZID;
            DataSet ds = dberp.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0) return ds.Tables[0].Rows[0]["XLBZ_XLBZMS"].ToString().Trim(); else return "";
        }

        /// <summary>
        /// 报价材料的增值税率 XLXSBJCL_ZZSL(%)，没有该材料时为 0
        /// </summary>
        private double GetZZSLByBJCLID(string sBJCLID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dberp);
            sql.Add(" select XLXSBJCL_ZZSL from XLXSBJCL where XLXSBJCL_BJCLID=:pBJCLID ");
            sql.ParamByName("pBJCLID").Value = sBJCLID;
            DataSet ds = dberp.OpenDataSet(sql);
            // A missing material gives 0 rather than an error, so callers cannot tell "no
            // material" from a rate of 0.
            if (ds.Tables[0].Rows.Count > 0) return CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSBJCL_ZZSL"].ToString()); else return 0;
        }

        /// <summary>
        /// 报价单的全部明细，列与明细表格相同(明细业务对象的查询，不分页)
        /// </summary>
        private DataSet GetBJDMX(string sBJDID)
        {
            // Page index and size are set to 0 for an unpaged query. These values and BJDID stay
            // set on the shared entity.DetailItems after the call, so later paged queries on it
            // must set their own paging.
            entity.DetailItems.curPageIndex = 0;
            entity.DetailItems.curPageSize = 0;
            entity.DetailItems.BJDID = sBJDID;
            TDatabase TD = TContextDatabases.GetDatabase("DBERP");
            return TD.OpenDataSet(entity.DetailItems.SetQuerySql());
        }

        /// <summary>
        /// 按明细行当前的表价和因子列重算报价，算法同明细表格计算字段修改表价时(CalcField_JGBBJ_TZCL)：
        /// 有报价计算公式时按公式，否则按表格的因子列(BjdFactorBox 中的计价方式 JJ/JD/KD/DD/MD/MP/MX/DX/SX)逐个计算；
        /// 必填因子(BomFactorBox)有为 0 的报价为 0；保留调整比例 XLXSBJDMX_TZCPBJ。
        /// 返回 XLXSBJDMX_TZQCPBJ、XLXSBJDMX_TZCPBJ、XLXSBJDMX_CPBJ、XLXSBJDMX_BJXJKD、XLXSBJDMX_BJXJJJ、XJBJCE，
        /// 及调用方写回的金额与比例(TZQBJJE、BJJE、TZHDJ、JGBBJJCE/JCL、CLCBJCL、JGBBJLJJCL；最低限价与结算价保持行上的值)
        /// </summary>
        private Dictionary<string, double> CalcRow(System.Web.UI.WebControls.GridViewRow row, Dictionary<string, string> dicTJYZIDXX, Dictionary<string, string> dicTYYZIDXX, string sCPBJMRXSWS)
        {
            // Adapts a grid row to the shared calculation by reading each field through the grid's
            // name lookup, trimmed.
            return CalcRow(delegate (string f) { return QuoteDetailGrid.GetValueByFieldName(f, row).ToString().Trim(); }, dicTJYZIDXX, dicTYYZIDXX, sCPBJMRXSWS);
        }

        private Dictionary<string, double> CalcRow(DataRow row, Dictionary<string, string> dicTJYZIDXX, Dictionary<string, string> dicTYYZIDXX, string sCPBJMRXSWS)
        {
            // Adapts a DataRow. Fields missing from its table read as "", so they convert to 0 in
            // the calculation rather than throwing.
            return CalcRow(delegate (string f) { return row.Table.Columns.Contains(f) ? row[f].ToString().Trim() : ""; }, dicTJYZIDXX, dicTYYZIDXX, sCPBJMRXSWS);
        }

        /// <summary>
        /// Core calculation: reads every input through v, computes the pre-adjustment price from a
        /// formula or from the factor columns, applies required-factor and rounding rules, then
        /// derives the adjusted price, amounts and rates. It also overwrites the bidCategory field
        /// with the selected category.
        /// </summary>
        private Dictionary<string, double> CalcRow(Func<string, string> v, Dictionary<string, string> dicTJYZIDXX, Dictionary<string, string> dicTYYZIDXX, string sCPBJMRXSWS)
        {
            string sBJFLID = CategoryCombo.SelectedValue.Trim();
            bidCategory = XLBJDUtils.GetBJFLXX(sBJFLID);
            string sBJDYZ = BjdFactorBox.Text;
            string sAmountKeys = SalesAmountBox.Text.Trim();
            double dJGBBJ = CMISproConvert.StrToFloat(v("XLXSBJDMX_JGBBJ"), 0.0);
            double dLSJGBBJ = CMISproConvert.StrToFloat(v("XLXSBJDMX_LSJGBBJ"), 0.0);
            // The history table price replaces the current one only when the category enables
            // history quotes and a non-zero history price exists.
            bool bLS = bidCategory.ShowHistoryQuote == "Y" && dLSJGBBJ != 0;
            // The minimum-limit value reaches the formula only when that quote configuration flag
            // is "Y"; otherwise "0" is passed.
            string sTZZDXJ = XLBJDUtils.GetQuoteConfigByMdId(100860000).CurrentPeriodDebtMinAmount == "Y" ? v("XLXSBJDMX_TZZDXJ") : "0";
            double dBJJCPBJ = 0.0;
            // A category with a calculation formula takes precedence: the base price and the 20
            // factor fields TZYZ_BJ01 to BJ20 are passed to the formula evaluator, and the factor
            // columns are not used.
            string strTJYZGS = XLBJDUtils.GetQuoteCalcRule(sBJFLID);
            if (!strTJYZGS.Equals(""))
            {
                dBJJCPBJ = XLBJDUtils.EvaluateAdjustedPrice(bLS ? v("XLXSBJDMX_LSJGBBJ") : v("XLXSBJDMX_JGBBJ"), v("TZYZ_BJ01"), v("TZYZ_BJ02"), v("TZYZ_BJ03"), v("TZYZ_BJ04"), v("TZYZ_BJ05"),
                    v("TZYZ_BJ06"), v("TZYZ_BJ07"), v("TZYZ_BJ08"), v("TZYZ_BJ09"), v("TZYZ_BJ10"), v("TZYZ_BJ11"), v("TZYZ_BJ12"), v("TZYZ_BJ13"), v("TZYZ_BJ14"), v("TZYZ_BJ15"),
                    v("TZYZ_BJ16"), v("TZYZ_BJ17"), v("TZYZ_BJ18"), v("TZYZ_BJ19"), v("TZYZ_BJ20"), new Dictionary<string, string>(), strTJYZGS, sTZZDXJ);
            }
            else if (dJGBBJ != 0 || dLSJGBBJ != 0)
            {
                // 表格的因子列：因子ID、列标题(去掉单位)；有金额列的因子后面紧跟金额列，跳过
                List<string[]> cols = new List<string[]>();
                // Factor columns lie between the fixed leading columns and the added trailing
                // columns. Substring(5) strips the five-character "TZYZ_" prefix to get the factor
                // ID.
                for (int i = sConColumnsCount; i < QuoteDetailGrid.Columns.Count - sAddColumnsCount; i++)
                {
                    string strYZNM = QuoteDetailGrid.Columns[i].DataField;
                    // Unit suffixes are removed from the header so it matches the "ID|title(mode)"
                    // entries in BjdFactorBox, e.g. "Copper(元)" becomes "Copper".
                    cols.Add(new string[] { strYZNM.Substring(5), QuoteDetailGrid.Columns[i].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "") });
                    // A factor listed in SalesAmountBox is followed by its amount column, and the
                    // extra increment skips that column. The check is a substring match.
                    if (sAmountKeys.Contains(strYZNM.Replace("TZYZ_", ""))) i = i + 1;
                }
                // 替换因子先按因子ID合计，再把各因子值(经替换)按计算因子合计
                Dictionary<string, double> dicTYYZZXS = new Dictionary<string, double>();
                // First pass: for each column whose factor ID appears in any replacement list, sum
                // its values by factor ID. GetTYZZ uses these totals.
                foreach (string[] c in cols)
                {
                    if (!dicValueContained(dicTYYZIDXX, c[0])) continue;
                    double d = CMISproConvert.StrToFloat(v("TZYZ_" + c[0]), 0.0);
                    if (!dicTYYZZXS.ContainsKey(c[0])) dicTYYZZXS.Add(c[0], d); else dicTYYZZXS[c[0]] += d;
                }
                Dictionary<string, double> dicTJYZXS = new Dictionary<string, double>();
                foreach (string[] c in cols)
                {
                    // Both dictionaries must contain every factor column's ID; a missing key
                    // throws KeyNotFoundException.
                    string strTJYZMC = dicTJYZIDXX[c[0]];
                    double jsValue = CMISproConvert.StrToFloat(v("TZYZ_" + c[0]), 0.0);
                    // A column with a replacement list has its value adjusted by those factors'
                    // totals through GetTYZZ, in list order.
                    if (!dicTYYZIDXX[c[0]].Equals("")) jsValue = GetTYZZ(dicTYYZIDXX[c[0]], jsValue, dicTYYZZXS);
                    // Factors that are themselves replacement factors are skipped here, because
                    // their values already enter through GetTYZZ on other columns.
                    if (dicValueContained(dicTYYZIDXX, strTJYZMC)) continue;
                    // Values are summed per calculation-factor key. The loops below look these
                    // totals up by column factor ID, so a total is used only where that key equals
                    // a column's ID.
                    if (!dicTJYZXS.ContainsKey(strTJYZMC)) dicTJYZXS.Add(strTJYZMC, jsValue); else dicTJYZXS[strTJYZMC] += jsValue;
                }

                // The starting price is the history or current table price, as chosen by bLS.
                dBJJCPBJ = bLS ? dLSJGBBJ : dJGBBJ;
                double dJJYZZ = 0.0;
                foreach (string[] c in cols)
                {
                    // Factors marked (JJ) in BjdFactorBox are additive and are summed into one
                    // amount.
                    if (sBJDYZ.Contains(c[0] + "|" + c[1] + "(JJ)") && dicTJYZXS.ContainsKey(c[0])) dJJYZZ += dicTJYZXS[c[0]];
                }
                // The category decides whether the additive amount goes in before or after the
                // percentage factors, e.g. base 100, JJ 10 and JD 10% give 121 when added first
                // and 120 when added last.
                bool bJJFirst = XLBJDUtils.JJFirst_BJDYZ(sBJFLID);
                if (bJJFirst) dBJJCPBJ += dJJYZZ;
                foreach (string[] c in cols)
                {
                    if (!dicTJYZXS.ContainsKey(c[0])) continue;
                    double d = dicTJYZXS[c[0]];
                    string sYZ = c[0] + "|" + c[1];
                    // Each mode changes the running price, with d the factor total; worked on 100:
                    // JD 10 gives 110, KD 20 gives 125, DD 25 gives 80, MD 10 gives 90, MP 95
                    // gives 95, MX 2 gives 200, DX 4 gives 25 (DX 0 gives 0), SX 20 gives 125, SX
                    // −20 gives 80.
                    if (sBJDYZ.Contains(sYZ + "(JD)")) dBJJCPBJ *= 1 + d / 100;
                    else if (sBJDYZ.Contains(sYZ + "(KD)")) dBJJCPBJ /= 1 - d / 100;
                    else if (sBJDYZ.Contains(sYZ + "(DD)")) dBJJCPBJ /= 1 + d / 100;
                    else if (sBJDYZ.Contains(sYZ + "(MD)")) dBJJCPBJ *= 1 - d / 100;
                    else if (sBJDYZ.Contains(sYZ + "(MP)")) dBJJCPBJ *= d / 100;
                    else if (sBJDYZ.Contains(sYZ + "(MX)")) dBJJCPBJ *= d;
                    else if (sBJDYZ.Contains(sYZ + "(DX)")) dBJJCPBJ = d != 0 ? dBJJCPBJ / d : dBJJCPBJ * 0;
                    else if (sBJDYZ.Contains(sYZ + "(SX)")) dBJJCPBJ = d >= 0 ? dBJJCPBJ / (1 - d / 100) : dBJJCPBJ * (1 + d / 100);
                }
                if (!bJJFirst) dBJJCPBJ += dJJYZZ;
            }

            // BomFactorBox holds comma-separated required factor IDs; if any of them reads as 0 on
            // this line, the price becomes 0 and the remaining IDs are not checked.
            if (!BomFactorBox.Text.Trim().Equals(""))
            {
                foreach (string strYZIDJE in BomFactorBox.Text.Trim().Split(','))
                {
                    if (CMISproConvert.StrToFloat(v("TZYZ_" + strYZIDJE), 0.0) == 0.0)
                    {
                        dBJJCPBJ = Math.Abs(dBJJCPBJ) * 0;
                        break;
                    }
                }
            }

            int iXSWS = CMISproConvert.StrToInt(sCPBJMRXSWS);
            // Rounds to the larger of the category's decimal places and SalesDecimalPlaces, e.g. 2
            // and 4 give 4 places.
            dBJJCPBJ = NumberUtils.RoundX(dBJJCPBJ, iXSWS > SalesDecimalPlaces ? iXSWS : SalesDecimalPlaces);
            double dTZBL = CMISproConvert.StrToFloat(v("XLXSBJDMX_TZCPBJ"), 0.0);
            double dCPBJ = CMISproConvert.StrToFloat(v("XLXSBJDMX_CPBJ"), 0.0);
            // Normally the adjusted price is the base price × (1 + ratio% / 100), rounded to the
            // category's places, e.g. 100 with 5 gives 105. For an invest-version category with an
            // existing price, the price is kept and the ratio is derived back instead, e.g. price
            // 110 on base 100 gives 10, and a zero base gives ratio 0.
            if (!bidCategory.InvestQuoteVersion.Equals("Y") || dCPBJ == 0)
                dCPBJ = XLBJDUtils.RoundSZ(dBJJCPBJ * (1 + dTZBL / 100), iXSWS);
            else
                dTZBL = dBJJCPBJ == 0 ? 0.0 : (100.0 * (dCPBJ - dBJJCPBJ) / dBJJCPBJ);

            Dictionary<string, double> dicRes = new Dictionary<string, double>();
            dicRes.Add("XLXSBJDMX_TZQCPBJ", dBJJCPBJ);
            dicRes.Add("XLXSBJDMX_TZCPBJ", dTZBL);
            dicRes.Add("XLXSBJDMX_CPBJ", dCPBJ);
            // The two limit-price fields are returned as 0 and are not computed here.
            dicRes.Add("XLXSBJDMX_BJXJKD", 0);
            dicRes.Add("XLXSBJDMX_BJXJJJ", 0);
            // Difference between the line's detail price XLXSBJDMX_CPBJXJ and the new adjusted
            // price.
            dicRes.Add("XJBJCE", CMISproConvert.StrToFloat(v("XLXSBJDMX_CPBJXJ"), 0.0) - dCPBJ);
            // The line's amounts and rates as CalcField_JGBBJ_TZCL works them out for a new price; the minimum
            // and settlement prices are not recalculated here and keep the line's values.
            double dBJSL = CMISproConvert.StrToFloat(v("XLXSBJDMX_BJSL"), 0.0);
            // Amount before adjustment is quantity × adjusted price rounded to 2 places, e.g. 10 ×
            // 12.345 gives 123.45.
            double dTZQBJJE = NumberUtils.RoundX(dBJSL * dCPBJ, 2);
            // The line's adjustment amount TZBJJE is added on top to give the quote amount.
            double dBJJE = dTZQBJJE + CMISproConvert.StrToFloat(v("XLXSBJDMX_TZBJJE"), 0.0);
            // The table-price amount is kept both unrounded and rounded to 2 places; the
            // difference uses the rounded value and the rate uses the unrounded one.
            double dJGBBJ_JE = dJGBBJ * dBJSL, dJGBBJ_JE1 = NumberUtils.RoundX(dJGBBJ_JE, 2);
            string sJCLLX = bidCategory.QuoteBaseMaterialType.Trim(), sLJJCLLX = bidCategory.AccessoryMaterialType.Trim();
            // Base material type "1" or "4" measures quote amount minus table amount, "2" the
            // reverse, and any other type gives 0. E.g. quote 150 and table 123.45 give 26.55 for
            // type 1.
            double dJGBBJJCE = sJCLLX == "1" || sJCLLX == "4" ? dBJJE - dJGBBJ_JE1 : sJCLLX == "2" ? dJGBBJ_JE1 - dBJJE : 0.0;
            double dJGBBJJCJ = sJCLLX == "1" || sJCLLX == "4" ? dBJJE - dJGBBJ_JE : sJCLLX == "2" ? dJGBBJ_JE - dBJJE : 0.0;
            double dJGBBJJCL = 0.0;
            // Type 1 divides by the quote amount (26.55 × 100 / 150 = 17.7). Types 2 and 4 divide
            // by the table amount. Type 3 is the table amount as a percentage of the quote amount.
            // A zero divisor leaves the rate at 0.
            if (sJCLLX == "1" && dBJJE != 0) dJGBBJJCL = NumberUtils.RoundX(dJGBBJJCJ * 100 / dBJJE, 2);
            else if ((sJCLLX == "2" || sJCLLX == "4") && dJGBBJ_JE != 0) dJGBBJJCL = NumberUtils.RoundX(dJGBBJJCJ * 100 / dJGBBJ_JE, 2);
            else if (sJCLLX == "3" && dBJJE != 0) dJGBBJJCL = NumberUtils.RoundX(dJGBBJ_JE * 100 / dBJJE, 2);
            // CLCB is the line's material cost per unit and BJDHQCLCB the quote's fetched material
            // cost per unit; both are multiplied by quantity below.
            double dCLCB = CMISproConvert.StrToFloat(v("XLXSBJDMX_CLCB"), 0.0), dBJDHQCLCB = CMISproConvert.StrToFloat(v("XLXSBJDMX_BJDHQCLCB"), 0.0);
            double dCLCBJCL = 0.0;
            // Accessory type 1 is the margin over line material cost, e.g. quote 200, cost 15,
            // quantity 10 gives (200 − 150) × 100 / 200 = 25. Type 2 is the same with fetched
            // cost, type 3 divides by the fetched cost amount instead, and type 4 is the fetched
            // cost's share of the quote amount.
            if (sLJJCLLX == "1" && dBJJE != 0) dCLCBJCL = NumberUtils.RoundX((dBJJE - dCLCB * dBJSL) * 100 / dBJJE, 2);
            else if (sLJJCLLX == "2" && dBJJE != 0) dCLCBJCL = NumberUtils.RoundX((dBJJE - dBJDHQCLCB * dBJSL) * 100 / dBJJE, 2);
            else if (sLJJCLLX == "3" && dBJDHQCLCB * dBJSL != 0) dCLCBJCL = NumberUtils.RoundX((dBJJE - dBJDHQCLCB * dBJSL) * 100 / (dBJDHQCLCB * dBJSL), 2);
            else if (sLJJCLLX == "4" && dBJJE != 0) dCLCBJCL = NumberUtils.RoundX(dBJDHQCLCB * dBJSL * 100 / dBJJE, 2);
            // Only when the quote accessory type is "1" and the rounded table amount is non-zero:
            // margin of the table amount over fetched material cost, in percent, rounded to 2
            // places.
            double dBJLJJCL = bidCategory.QuoteAccessoryMaterialType.Trim() == "1" && dJGBBJ_JE1 != 0 ? NumberUtils.RoundX((dJGBBJ_JE1 - dBJSL * dBJDHQCLCB) / dJGBBJ_JE1 * 100, 2) : 0.0;
            dicRes.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE);
            dicRes.Add("XLXSBJDMX_BJJE", dBJJE);
            // Adjusted unit price is the quote amount divided by quantity, or 0 when quantity is
            // 0.
            dicRes.Add("TZHDJ", dBJSL == 0 ? 0.0 : dBJJE / dBJSL);
            dicRes.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE);
            dicRes.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL);
            dicRes.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL);
            dicRes.Add("XLXSBJDMX_JGBBJLJJCL", dBJLJJCL);
            // These eight minimum-limit and settlement fields are copied from the line unchanged,
            // so callers writing the dictionary back keep their current values.
            foreach (string f in new[] { "XLXSBJDMX_TZQZDXJ", "XLXSBJDMX_TZZDXJ", "XLXSBJDMX_ZDXJ", "XLXSBJDMX_JSJG", "XLXSBJDMX_JSJJE", "XLXSBJDMX_JSJJCL", "XLXSBJDMX_ZDXJJCL", "XLXSBJDMX_ZDXJJE" })
                dicRes.Add(f, CMISproConvert.StrToFloat(v(f), 0.0));
            return dicRes;
        }

        #region 获取特殊因子
        /// <summary>
        /// 获取特殊因子
        /// </summary>
        /// <param name="sTZYZZIDs">调整因子ID集合</param>
        /// <param name="dYZZ">原重</param>
        /// <param name="dicTYZZYZIDValue">特殊因子的值信息</param>
        /// <returns>输出下来的函数增量</returns>
        public static double GetTYZZ(string sTZYZZIDs, double dYZZ,Dictionary<string, double> dicTYZZYZIDValue)
        {
            // Applies each listed factor in order to the running value, skipping IDs that have no
            // total. The order matters because percentage and additive steps do not commute.
            string[] sYZIDArr = sTZYZZIDs.Split(',');
            for (int i = 0; i < sYZIDArr.Length; i++)
            {
                // 如果当前因子包含在因子集合
                if (dicTYZZYZIDValue.ContainsKey(sYZIDArr[i]))
                {
                    // The factor's settle mode is fetched per ID on every call.
                    string sJJFS = XLBJDUtils.GetYZXXByYZID(sYZIDArr[i]).SettleMode;

                    // JD raises by a percentage, e.g. 100 with 10 gives 110. KD divides by (1 −
                    // v/100), e.g. 100 with 20 gives 125, and is skipped at exactly 100 to avoid
                    // dividing by zero. Any other mode adds the value.
                    if (sJJFS == "JD")
                        dYZZ = dYZZ * (1 + dicTYZZYZIDValue[sYZIDArr[i]] / 100);
                    else if (sJJFS == "KD")
                    {
                        if (dicTYZZYZIDValue[sYZIDArr[i]] != 100)
                            dYZZ = dYZZ / (1 - dicTYZZYZIDValue[sYZIDArr[i]] / 100);
                    }
                    else
                        dYZZ = dYZZ + dicTYZZYZIDValue[sYZIDArr[i]];
                }
            }
            return dYZZ;
        }
        #endregion

        /// <summary>
        /// 菜单-明细操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnMXOper_DropDown(object sender, EventArgs e)
        {
            // The menu is rebuilt on every drop-down; clearing first keeps items from
            // accumulating.
            this.btnMXOper.Nodes.Clear();
            this.btnMXOper.Nodes.Add(new gtTreeNode("WBBJD", "按外部报价单导入"));
            this.btnMXOper.Nodes.Add(new gtTreeNode("QDDR", "按材料清单导入"));
            this.btnMXOper.Nodes.Add(new gtTreeNode("WXCJD", "按微信查价单导入"));
            this.btnMXOper.Nodes.Add(new gtTreeNode("TZBZ", "调整标准"));
            // The tax toggle item is shown only while BaseQuoteCheck is visible. Both labels use
            // key JZBJHS: checked shows "无税报价", unchecked shows "含税报价".
            if (this.BaseQuoteCheck.Style["display"] != "none")
            {
                if (this.BaseQuoteCheck.Checked)
                {
                    this.btnMXOper.Nodes.Add(new gtTreeNode("JZBJHS", "无税报价"));
                }
                else
                    this.btnMXOper.Nodes.Add(new gtTreeNode("JZBJHS", "含税报价"));
            }
            // Pushes the rebuilt menu to the client.
            base.MenuAreaUpdate();
        }

        /// <summary>
        /// 菜单-明细操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        protected void btnMXOper_MenuItemClick(object sender, string value)
        {
            PricingCategoryInfo finfo = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            // Category settings and the enter-product comparison are computed before the switch
            // for every menu value, although only "WBBJD" uses hascompare.
            bool hascompare = YXLRBJCP(finfo.EnterQuoteProductId, txtWPID.Value.Trim());

            // Each case fills this one parameter set with its own dialog URL and arguments; a
            // value matching no case opens nothing.
            TPageParams p = new TPageParams();
            switch (value)
            {
                #region 操作代码
                case "WBBJD"://外部报价单
                    {
                        p.UrlPath = "XLBJD_WBBJDDRList.aspx";
                        p.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
                        p.AddString("BJDID", txtBJDID.Text.Trim());
                        p.AddString("BJRQ", QuoteDate.Text);
                        p.AddString("JLDW", GetOption(100860000, "BJU003"));
                        p.AddString("JGBID", InstitutionCombo.SelectedValue.Trim());
                        p.AddString("JGCIDS", ClassIdList.Text.Trim());
                        p.AddString("BJLY", txtBJLY.Text.Trim());
                        p.AddString("JSBLFS", SettlementMethod.Text.Trim());
                        p.AddString("XSQYID", SalesAreaCombo.SelectedValue.Trim());
                        p.AddString("PJLX", BillTypeComboBox.SelectedValue.Trim());
                        p.AddString("FKQXNR", PaymentTermCombo.SelectedValue.Trim());
                        p.AddString("SYDWID", SalesUnitComboBox.SelectedValue.Trim());
                        p.AddString("HSBZ", BaseQuoteCheck.Checked ? "Y" : "N");
                        p.AddString("JCLLX", finfo.QuoteBaseMaterialType);
                        p.AddString("LJJCLLX", finfo.AccessoryMaterialType);
                        p.AddString("BJDHQLY", finfo.QuoteAcquireSource);
                        p.AddString("YXLRBJCP", hascompare ? "Y" : "N");
                        //核取报价单材料成本
                        if (finfo.InvestMaterialFetch.Equals("Y"))
                        {
                            // NeedUpdBJDHQCLCB is sent only when the category enables material
                            // fetching and this quote already has fetched-material rows.
                            if (HasBJDCLHQ(txtBJDID.Text.Trim()))
                                p.AddString("NeedUpdBJDHQCLCB", "Y");
                        }
                        p.AddString("TBJCLID", finfo.SubstituteMaterialId);
                        p.AddString("LBJCLID", finfo.LinkedMaterialId);
                        p.AddString("TJ", CopperPrice.Value.ToString());
                        p.AddString("LJ", AluminumPrice.Value.ToString());
                        p.AddString("CPBJMRXSWS", finfo.ProductQuoteDecimals);
                        p.AddString("XSYXJ", finfo.ShowIsOrdinal);
                        p.AddString("XSYZ", finfo.ShowVerify);
                        p.AddString("XSYSCP", finfo.ShowCompleteProduct);
                        p.AddString("XSBH", finfo.ShowSeparator);
                        p.AddString("XSCPBJXJ", finfo.ShowProductQuoteDetail);

                        // The entry time is stamped with the current time before the import dialog
                        // opens.
                        EntryTimeBox.Text = CMISproConvert.ConvertTime(DateTime.Now);
                        // btnRefreshWBBJD's client ID is passed so the page refreshes through that
                        // button after the external-quote import.
                        OpenModuleDialog(100860043, p, btnRefreshWBBJD.ClientID);
                    }
                    break;
                case "QDDR"://清单导入
                    {
                        // List import sends the same header values as the external-quote case,
                        // minus YXLRBJCP and the display flags, and refreshes through
                        // RefreshCostButton.
                        p.UrlPath = "XLBJD_PLDRList.aspx";
                        p.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
                        p.AddString("BJDID", txtBJDID.Text.Trim());
                        p.AddString("BJRQ", QuoteDate.Text);
                        p.AddString("JLDW", GetOption(100860000, "BJU003"));
                        p.AddString("JGBID", InstitutionCombo.SelectedValue.Trim());
                        p.AddString("JGCIDS", ClassIdList.Text.Trim());
                        p.AddString("BJLY", txtBJLY.Text.Trim());
                        p.AddString("JSBLFS", SettlementMethod.Text.Trim());
                        p.AddString("XSQYID", SalesAreaCombo.SelectedValue.Trim());
                        p.AddString("PJLX", BillTypeComboBox.SelectedValue.Trim());
                        p.AddString("FKQXNR", PaymentTermCombo.SelectedValue.Trim());
                        p.AddString("SYDWID", SalesUnitComboBox.SelectedValue.Trim());
                        p.AddString("HSBZ", BaseQuoteCheck.Checked ? "Y" : "N");
                        p.AddString("JCLLX", finfo.QuoteBaseMaterialType);
                        p.AddString("LJJCLLX", finfo.AccessoryMaterialType);
                        p.AddString("BJDHQLY", finfo.QuoteAcquireSource);
                        //核取报价单材料成本
                        if (finfo.InvestMaterialFetch.Equals("Y"))
                        {
                            if (HasBJDCLHQ(txtBJDID.Text.Trim()))
                                p.AddString("NeedUpdBJDHQCLCB", "Y");
                        }
                        p.AddString("TBJCLID", finfo.SubstituteMaterialId);
                        p.AddString("LBJCLID", finfo.LinkedMaterialId);
                        p.AddString("TJ", CopperPrice.Value.ToString());
                        p.AddString("LJ", AluminumPrice.Value.ToString());
                        p.AddString("CPBJMRXSWS", finfo.ProductQuoteDecimals);
                        base.OpenDialogClickBtn(p, RefreshCostButton.ClientID.ToString());
                    }
                    break;
                case "WXCJD":
                    {
                        // WeChat price-check import needs only the quote ID.
                        p.UrlPath = "WXXLCJDList.aspx";
                        p.AddString("BJDID", txtBJDID.Text.Trim());
                        base.OpenModuleDialog(100860099, p, RefreshCostButton.ClientID);
                    }
                    break;

                case "JZBJHS":
                    {
                        // Passes the current checked state to UpdateByJZBJHS together with true.
                        this.UpdateByJZBJHS(BaseQuoteCheck.Checked, true);
                    }
                    break;

                case "TZBZ":
                    {
                        // Checked rows count only when the grid shows checkboxes and at least one
                        // row is checked.
                        bool checkedFlag = QuoteDetailGrid.CheckBox && !string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows);

                        // With no checked rows, PLSZAll is "Y" for all lines; otherwise "N" for
                        // the checked ones. The value is written to a hidden field and sent to the
                        // dialog.
                        if (!checkedFlag) 
                        {
                            this.txtPLSZAll.Value = "Y";
                        }
                        else
                            this.txtPLSZAll.Value = "N";

                        p.UrlPath = "XLBJD_MX_BJCPInfo.aspx";
                        p.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
                        p.AddString("PLSZAll", this.txtPLSZAll.Value);
                        p.AddString("BJDID", txtBJDID.Text.Trim());
                        // The client IDs of the hidden standard-ID field, the all-lines flag and
                        // the refresh button are passed on to the standard dialog.
                        p.AddString("txtPLSZBZID", this.txtPLSZBZID.ClientID);
                        p.AddString("txtPLSZAllCID", this.txtPLSZAll.ClientID);
                        p.AddString("btnRefreshPLTZBZ", this.btnRefreshPLTZBZ.ClientID);
                        this.OpenDialog(p);
                    }
                    break;
                #endregion
            }
        }
    }
}
