/*
 * Prepares imported external quote detail rows so they can be matched to model, spec and voltage
 * ids. PretreatmentData first checks a processed flag for the external-quote/quote pair. It then
 * rewrites rows that have product text but lack a model or spec id, using a chain of configurable
 * normalization passes, and writes them back. A second pass splits voltage suffixes from model ids
 * on rows that have a model id but no product text. At the end it sets the flag. The fields it
 * fills are the lookup lists the normalization helpers read, and wbBjdId and sSELBJDID, which
 * Master_OnQuery later copies into the query entity; small static helpers convert rows to
 * DxthLineInfo and back and test strings.
 */
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Page;
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;

#region BidDetailImportList
namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// 数据预处理
        /// </summary>
        private void PretreatmentData()
        {
            // The configuration is read once here. Its flags ReplaceSubmitFlag,
            // ExternalQuotePricePrecision and MeasureConvertProduct switch optional steps on and
            // off throughout this method.
            QuoteSettings dq = XLBJDUtils.GetQuoteConfigByMdId(100860043);
            // wbBjdId and sSELBJDID are the two keys bound into every query and update below. They
            // are stored in fields so Master_OnQuery can reuse them.
            wbBjdId = txtWBBJDID.Text.Trim();
            sSELBJDID = XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("SELBJDID"));


            #region 获取需要判断的匹配情况
            // sql is handed to the loader and update helpers, while sql1 is rebuilt here for each
            // of this method's own queries.
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            SqlBuilder sql1 = new SqlBuilder(db);
            sql.Clear();
            sql1.Clear();
            sql1.Clear();
            // Reads the header's processed flag for this pair. It is set to "Y" by UpdateMLYCL at
            // the end of this method.
            sql1.Add("SELECT XLWBBJDML_YCL FROM XLWBBJDML where 1=1 ");
            sql1.Add("   and XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID ");
            sql1.ParamByName("pWBBJDID").Value = wbBjdId;
            sql1.ParamByName("pBJDID").Value = sSELBJDID;
            DataSet tsql1 = db.OpenDataSet(sql1);
            // Returns early when the header is already flagged "Y", so a pair is preprocessed only
            // once. It also returns when no header row exists, so nothing is touched for an
            // unknown pair.
            if (tsql1.Tables[0].Rows.Count > 0)
            {
                if (tsql1.Tables[0].Rows[0][0].ToString().Trim().Equals("Y"))
                {
                    return;
                }
            }
            else
            {
                return;
            }
            #endregion



            #region 获取线路外部报价单明细
            sql1.Clear();
            // The constant columns BZ_DYDJID, XLWBBJDMX_XDBZ ('N') and the OLD_* columns are
            // placeholders, so the later steps have columns in the DataSet to write into.
            sql1.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_DRHH, ");
            sql1.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID,XLWBBJDMX_BJCPDYDJID,XLWBBJDMX_BJCP,  ");
            sql1.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,' ' as BZ_DYDJID,  ");
            sql1.Add("   'N' AS  XLWBBJDMX_XDBZ,' ' AS  OLD_XLXHID,' ' AS  OLD_XLGGID,' ' AS  OLD_DYDJID,   ");
            sql1.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
            sql1.Add(" from XLWBBJDMX ");
            sql1.Add(" where 1=1 ");
            // Selects only rows with product text whose model id or spec id is blank. isnull(x, '
            // ') = ' ' treats NULL, empty and all-space values alike, because SQL Server ignores
            // trailing spaces in = comparisons.
            sql1.Add("  and (isnull(XLWBBJDMX_BJCP, ' ') <>' ' and (isnull(XLWBBJDMX_XLXHID, ' ') = ' ' or isnull(XLWBBJDMX_XLGGID, ' ') = ' ')) ");
            sql1.Add(" and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  ");
            sql1.ParamByName("pWBBJDID").Value = wbBjdId;
            sql1.ParamByName("pBJDID").Value = sSELBJDID;

            DataSet ds = db.OpenDataSet(sql1);
            #endregion
            // bValid true means the first pass has no rows. It later decides whether the second
            // pass must load the lookup lists itself, and whether the header flag is set at the
            // end.
            bool bValid = false;
            if (ds.Tables[0].Rows.Count == 0)
            {
                bValid = true;
            }
            // lstXLTZCP receives the type "01" rule codes for the model pass. An empty list means
            // the default rules are used instead.
            List<string> lstXLTZCP = new List<string>();
            lstXLTZCP.Clear();
            modelCodeMap.Clear();
            if (!bValid)
            {
                List<string> lstXLGZXXAN = new List<string>();
                lstXLGZXXAN.Clear();
                // Fills the model, spec and voltage id fields that the analysis and normalization
                // helpers read.
                GetXLXHIDList(db, sql, true, ref modelIdList);
                GetXLGGIDList(db, sql, ref specIdList);
                GetDYDJIDList(db, sql, ref voltageIdList);
                // lstBJXHList is loaded from the JGBID/JGCIDS page parameters only when
                // ReplaceSubmitFlag is "Y". Otherwise it is emptied, so every Normalize* call
                // receives an empty list.
                if (dq.ReplaceSubmitFlag == "Y")
                    GetBJXHList(db, sql, PageParam.GetRTrimString("JGBID"), PageParam.GetRTrimString("JGCIDS"), ref lstBJXHList);
                else
                    lstBJXHList.Clear();
                GetXLWBBJDXHDZB(db, sql, ref modelCodeMap);



                DataSet tempxlwbbjdds = new DataSet();
                // Rule codes of type "01" drive the model pass and those of type "02" drive the
                // spec pass. Each code is the trimmed XLWBBJDANXX_ANXX value of one row, kept in
                // row order.
                tempxlwbbjdds = GetXLWBBJDANXX("01");
                for (int i = 0; i < tempxlwbbjdds.Tables[0].Rows.Count; i++)
                {
                    lstXLTZCP.Add(tempxlwbbjdds.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim());
                }

                tempxlwbbjdds = GetXLWBBJDANXX("02");
                for (int i = 0; i < tempxlwbbjdds.Tables[0].Rows.Count; i++)
                {
                    lstXLGZXXAN.Add(tempxlwbbjdds.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim());
                }

                // The DRGZ page parameter chooses the parsing rule set. Empty runs
                // ExtractVoltageGrade here and Analysis_Common later, "BYDGZ" runs Analysis_BYDCP,
                // and any value containing "GWGZ" (for example "XGWGZ1") runs Analysis_GWCP. Any
                // other value runs no analysis step.
                string sdrgz = PageParam.GetRTrimString("DRGZ");
                if (sdrgz.Equals(""))
                    ExtractVoltageGrade(ref ds);



                if (dq.ExternalQuotePricePrecision.Equals("Y"))
                    AssignXlysByKeyword(ref ds);



                // RemoveMillimeterUnits runs when no spec codes are configured, or when spec code
                // "7" is among them.
                if (lstXLGZXXAN.Count == 0)
                {
                    RemoveMillimeterUnits(ref ds);
                }
                else
                {
                    if (lstXLGZXXAN.Contains("7"))
                    {
                        RemoveMillimeterUnits(ref ds);
                    }
                }



                #region 特征字处理
                // Spec code "B" triggers ReplaceCoreWithOne here, before analysis. The same code
                // also triggers ReplaceXinWithMultiplier later in the spec pass.
                if (lstXLGZXXAN.Contains("B"))//如果存在特征字
                {
                    ReplaceCoreWithOne(ref ds);
                }
                #endregion

                // RemoveChineseText follows the same rule with the model codes: it runs when none
                // are configured, or when model code "6" is present.
                if (lstXLTZCP.Count == 0)
                {
                    RemoveChineseText(ref ds);
                }
                else
                {
                    if (lstXLTZCP.Contains("6"))
                    {
                        RemoveChineseText(ref ds);
                    }
                }


                // Dash collapsing and space normalization run on every first-pass call, just
                // before the analysis step.
                CollapseDashes(ref ds);
                NormalizeSpaces(ref ds);

                if (sdrgz.Equals(""))
                    Analysis_Common(ref ds, modelIdList, specIdList, voltageIdList);
                else if (sdrgz.Equals("BYDGZ"))
                    Analysis_BYDCP(ref ds, sdrgz, modelIdList, specIdList, voltageIdList);
                else if (sdrgz.Contains("GWGZ"))
                    Analysis_GWCP(ref ds, sdrgz, modelIdList, specIdList, voltageIdList);
                // The measure-convert step is gated by MeasureConvertProduct. UpdateXDBZ, under
                // the same flag, runs after the matching steps.
                if (dq.MeasureConvertProduct.Equals("Y"))
                    JLYXHGGDY(ref ds);

                #region 型号通用匹配
                // When ShouldRunPageTzxhTzggPreDxth returns false, the whole model and spec pass
                // is skipped. The closing steps from ApplyVoltageGradeMap onward still run.
                if (ShouldRunPageTzxhTzggPreDxth())
                {
                    // With no configured model codes, the default rules apply in the dictionary's
                    // enumeration order. Only the keys 0–4, 7, 8, 9 and A–D act; any other key is
                    // ignored.
                    if (lstXLTZCP.Count == 0)
                    {
                        //如果是标准 取标准设置
                        Dictionary<string, string> dicTemp = XLBJDUtils.GetModelDefaultRules();
                        foreach (var kvp in dicTemp)
                        {
                            var item = kvp;
                            if (item.Key.Equals("0"))
                            {
                                NormalizeNhPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("1"))
                            {
                                NormalizeZrPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("2"))
                            {
                                NormalizeZnPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("3"))
                            {
                                NormalizeWdzPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("4"))
                            {
                                NormalizeWdznPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("8"))
                            {
                                NormalizeNhToZcn(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("9"))
                            {
                                NormalizeZrcPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("A"))
                            {
                                NormalizeZrbPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("B"))
                            {
                                NormalizeZraPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("C"))
                            {
                                NormalizeZrnPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("D"))
                            {
                                NormalizeZrnhPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("7"))
                            {
                                MapModelCodes(ref ds, modelCodeMap);
                            }
                        }
                    }
                    else
                    {
                        // Configured codes run in list order, and a code listed twice runs its
                        // step twice. Codes E through M, and the N-prefixed mapping codes, act
                        // only when configured.
                        for (int i = 0; i < lstXLTZCP.Count; i++)
                        {
                            //调用执行定义的函数                   
                            if (lstXLTZCP[i].Equals("0"))
                            {
                                NormalizeNhPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("1"))
                            {
                                NormalizeZrPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("2"))
                            {
                                NormalizeZnPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("3"))
                            {
                                NormalizeWdzPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("4"))
                            {
                                NormalizeWdznPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("8"))
                            {
                                NormalizeNhToZcn(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("9"))
                            {
                                NormalizeZrcPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("A"))
                            {
                                NormalizeZrbPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("B"))
                            {
                                NormalizeZraPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("C"))
                            {
                                NormalizeZrnPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("D"))
                            {
                                NormalizeZrnhPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("E"))
                            {
                                NormalizeWdzToWdzb(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("F"))
                            {
                                NormalizeWdzcToWdzb(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("G"))
                            {
                                NormalizeNPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("H"))
                            {
                                NormalizeZrAPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("I"))
                            {
                                NormalizeZrBPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("J"))
                            {
                                NormalizeZrCPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("K"))
                            {
                                NormalizeWdPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("L"))
                            {
                                NormalizeNhaPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("M"))
                            {
                                NormalizeWdzb2Prefix(lstBJXHList, ref ds);
                            }
                            // A code that contains "N" and is longer than one character, for
                            // example "N01", is passed whole to ApplyDatabaseModelMapping. A lone
                            // "N" matches no branch and does nothing.
                            if (lstXLTZCP[i].Contains("N") && lstXLTZCP[i].Length > 1)
                            {
                                ApplyDatabaseModelMapping(lstBJXHList, lstXLTZCP[i], ref ds);
                            }
                            // Code "7" rewrites model values through modelCodeMap, which
                            // GetXLWBBJDXHDZB filled above.
                            if (lstXLTZCP[i].Equals("7"))
                            {
                                MapModelCodes(ref ds, modelCodeMap);
                            }
                        }
                    }
                    #endregion

                    #region 规格通用匹配 
                    // With no configured spec codes, a fixed sequence runs. It always uses
                    // ReplaceLetterXWithAsterisk, whatever multiplySignMode is, and never uses
                    // ReplaceLetterXWithTimes.
                    if (lstXLGZXXAN.Count == 0)
                    {
                        //如果是标准 取标准设置
                        RemoveMillimeterUnits2(ref ds);
                        RemoveSpecificationSpaces(ref ds);
                        NormalizeSpecifications(ref ds);
                        ReplaceLetterXWithAsterisk(ref ds);
                        ExtractNumericSpec(ref ds);
                        PrefixUnitFactors(ref ds);
                        RemoveTrailingZeroDecimal(ref ds);
                    }
                    else
                    {
                        // Configured spec codes run in list order. Codes 7, 9, 8, 1, 2, 4, A and B
                        // each map to one step, and codes 3 and 6 depend on multiplySignMode.
                        for (int i = 0; i < lstXLGZXXAN.Count; i++)
                        {
                            //调用执行定义的函数
                            if (lstXLGZXXAN[i].Equals("7"))
                            {
                                RemoveMillimeterUnits2(ref ds);
                            }
                            if (lstXLGZXXAN[i].Equals("9"))
                            {
                                RemoveSpecificationSpaces(ref ds);
                            }
                            if (lstXLGZXXAN[i].Equals("8"))
                            {
                                NormalizeSpecifications(ref ds);
                            }
                            // When multiplySignMode is "B", code "3" (letter X to asterisk) is
                            // honoured and "6" is ignored. For any other mode "6" is honoured and
                            // "3" is ignored.
                            if (multiplySignMode.Equals("B")) //判断该公司的规格是通过3还是使用6
                            {
                                if (lstXLGZXXAN[i].Equals("3"))
                                {
                                    ReplaceLetterXWithAsterisk(ref ds);
                                }
                            }
                            else
                            {
                                if (lstXLGZXXAN[i].Equals("6"))
                                {
                                    ReplaceLetterXWithTimes(ref ds);
                                }
                            }

                            if (lstXLGZXXAN[i].Equals("1"))
                            {
                                ExtractNumericSpec(ref ds);
                            }
                            if (lstXLGZXXAN[i].Equals("2"))
                            {
                                PrefixUnitFactors(ref ds);
                            }
                            if (lstXLGZXXAN[i].Equals("4"))
                            {
                                RemoveTrailingZeroDecimal(ref ds);
                            }
                            if (lstXLGZXXAN[i].Equals("A"))
                            {
                                FullWidthBracketsToAscii(ref ds);
                            }
                            if (lstXLGZXXAN[i].Equals("B"))
                            {
                                ReplaceXinWithMultiplier(ref ds);
                            }
                        }
                    }
                    // After the spec pass, every multiply sign is unified to the mode's form:
                    // asterisk for "B", otherwise the times sign. Specs end up consistent
                    // whichever codes ran.
                    if (multiplySignMode.Equals("B"))
                    {
                        ReplaceTimesWithAsterisk(ref ds);
                    }
                    else
                    {
                        ReplaceAsteriskWithTimes(ref ds);
                    }
                    #endregion
                }



                // These closing steps run for every first-pass call, in this order: voltage-grade
                // map, model/spec matching with or without the equivalence rules, then special
                // voltage handling.
                ApplyVoltageGradeMap(ref ds);
                ApplyGgXhOrDxth(ref ds, UseDxthEquivalentRules);
                NormalizeSpecialVoltage(ref ds);//电压等级特殊匹配
                if (dq.MeasureConvertProduct.Equals("Y"))
                    UpdateXDBZ(ref ds);

                // The normalized rows are written back first, and then RecoverData runs against
                // the same pair keys.
                UpdateData(db, sql, wbBjdId, sSELBJDID, ds);
                RecoverData(db, sql, wbBjdId, sSELBJDID);
            }

            //处理无报价产品但有线路型号的记录
            sql1.Clear();
            // The second pass loads rows with blank product text but a non-blank model id.
            // XLWBBJDMX_XLGGID is only a blank placeholder here, so this pass works on model and
            // voltage alone. ds now holds these rows in place of the first-pass rows.
            sql1.Add("select XLWBBJDMX_XLXHID,XLWBBJDMX_DYDJID,XLWBBJDMX_DRHH, ");
            sql1.Add("   XLWBBJDMX_XDBZ,' ' AS  OLD_XLXHID,' ' AS  XLWBBJDMX_XLGGID,' ' AS  OLD_XLGGID,' ' AS  OLD_DYDJID   ");
            sql1.Add(" from XLWBBJDMX ");
            sql1.Add(" where 1=1 ");
            sql1.Add("  and isnull(XLWBBJDMX_BJCP, ' ') =' ' and isnull(XLWBBJDMX_XLXHID, ' ') <> ' '  ");
            sql1.Add(" and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  ");
            sql1.ParamByName("pWBBJDID").Value = wbBjdId;
            sql1.ParamByName("pBJDID").Value = sSELBJDID;
            ds = db.OpenDataSet(sql1);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // If the first pass found no rows, the model and voltage lists, the model-code map
                // and the "01" rule codes were never loaded, so they are loaded here. The spec
                // list and "02" codes are not needed in this pass.
                if (bValid)
                {
                    GetXLXHIDList(db, sql, true, ref modelIdList);
                    GetDYDJIDList(db, sql, ref voltageIdList);
                    if (dq.ReplaceSubmitFlag == "Y")
                        GetBJXHList(db, sql, PageParam.GetRTrimString("JGBID"), PageParam.GetRTrimString("JGCIDS"), ref lstBJXHList);
                    else
                        lstBJXHList.Clear();
                    GetXLWBBJDXHDZB(db, sql, ref modelCodeMap);
                    DataSet tempxlwbbjdds = new DataSet();
                    tempxlwbbjdds = GetXLWBBJDANXX("01");
                    for (int i = 0; i < tempxlwbbjdds.Tables[0].Rows.Count; i++)
                    {
                        lstXLTZCP.Add(tempxlwbbjdds.Tables[0].Rows[i]["XLWBBJDANXX_ANXX"].ToString().Trim());
                    }
                }
                // Marks that rows were processed, so the header flag is set at the end.
                bValid = false;

                #region 处理线路型号带出电压等级的
                //该Hashtable仅用于处理电压等级带出的情况，取出电压等级部分
                Dictionary<string, string> dc_DYTH = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // The voltage replacement dictionary is compared ignoring case, and lookups below
                // still upper-case the suffix.
                dc_DYTH = XLWBBJDUtils.GetDYDJTH();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                    // Only model ids not found in modelIdList (compared in upper case) are split,
                    // and LastIndexOf('-') > 0 requires a dash that is not the first character.
                    // For example, "ABC-10KV" gives the suffix "10KV".
                    if (!modelIdList.Contains(sXLXHID.ToUpper()))
                    {
                        if (sXLXHID.LastIndexOf('-') > 0)
                        {
                            string sDYDJ = sXLXHID.Substring(sXLXHID.LastIndexOf('-') + 1).Trim();
                            // If the suffix is a key of dc_DYTH, the model becomes "ABC" and a
                            // blank voltage takes the mapped value. If instead voltageIdList
                            // contains "10KV", the model becomes "ABC" and a blank voltage becomes
                            // "10kV". A voltage already set is kept, although the model is still
                            // shortened.
                            if (dc_DYTH.ContainsKey(sDYDJ.ToUpper()))
                            {
                                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = sXLXHID.Substring(0, sXLXHID.LastIndexOf('-')).Trim();
                                if (ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim().Equals(""))
                                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = dc_DYTH[sDYDJ.ToUpper()];
                            }
                            else if (voltageIdList.Contains(sDYDJ.ToUpper()))
                            {
                                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = sXLXHID.Substring(0, sXLXHID.LastIndexOf('-')).Trim();
                                if (ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim().Equals(""))
                                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = sDYDJ.Replace("KV", "kV");
                            }
                        }
                    }
                }
                #endregion

                if (dq.MeasureConvertProduct.Equals("Y"))
                    JLYXHGGDY(ref ds);

                #region 型号通用匹配
                // Same model pass as the first one, but only codes 0–4, 7, 8, 9 and A–L act here.
                // M and the N-prefixed mapping codes are not handled in this pass.
                if (ShouldRunPageTzxhTzggPreDxth())
                {
                    if (lstXLTZCP.Count == 0)
                    {
                        //如果是标准 取标准设置
                        Dictionary<string, string> dicTemp = XLBJDUtils.GetModelDefaultRules();
                        foreach (var kvp in dicTemp)
                        {
                            var item = kvp;
                            if (item.Key.Equals("0"))
                            {
                                NormalizeNhPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("1"))
                            {
                                NormalizeZrPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("2"))
                            {
                                NormalizeZnPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("3"))
                            {
                                NormalizeWdzPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("4"))
                            {
                                NormalizeWdznPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("8"))
                            {
                                NormalizeNhToZcn(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("9"))
                            {
                                NormalizeZrcPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("A"))
                            {
                                NormalizeZrbPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("B"))
                            {
                                NormalizeZraPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("C"))
                            {
                                NormalizeZrnPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("D"))
                            {
                                NormalizeZrnhPrefix(lstBJXHList, ref ds);
                            }
                            if (item.Key.Equals("7"))
                            {
                                MapModelCodes(ref ds,modelCodeMap);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < lstXLTZCP.Count; i++)
                        {
                            //调用执行定义的函数                   
                            if (lstXLTZCP[i].Equals("0"))
                            {
                                NormalizeNhPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("1"))
                            {
                                NormalizeZrPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("2"))
                            {
                                NormalizeZnPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("3"))
                            {
                                NormalizeWdzPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("4"))
                            {
                                NormalizeWdznPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("8"))
                            {
                                NormalizeNhToZcn(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("9"))
                            {
                                NormalizeZrcPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("A"))
                            {
                                NormalizeZrbPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("B"))
                            {
                                NormalizeZraPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("C"))
                            {
                                NormalizeZrnPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("D"))
                            {
                                NormalizeZrnhPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("E"))
                            {
                                NormalizeWdzToWdzb(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("F"))
                            {
                                NormalizeWdzcToWdzb(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("G"))
                            {
                                NormalizeNPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("H"))
                            {
                                NormalizeZrAPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("I"))
                            {
                                NormalizeZrBPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("J"))
                            {
                                NormalizeZrCPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("K"))
                            {
                                NormalizeWdPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("L"))
                            {
                                NormalizeNhaPrefix(lstBJXHList, ref ds);
                            }
                            if (lstXLTZCP[i].Equals("7"))
                            {
                                MapModelCodes(ref ds,modelCodeMap);
                            }

                        }
                    }
                    #endregion
                }

                // ApplyXhOrDxth is used here instead of ApplyGgXhOrDxth, because this pass carries
                // no spec values.
                ApplyXhOrDxth(ref ds, UseDxthEquivalentRules);

                if (dq.MeasureConvertProduct.Equals("Y"))
                    UpdateXDBZ(ref ds);

                // The rows are written back first, and then spec codes are synced using the
                // session and the external quote id alone, without sSELBJDID.
                UpdateWBBJDXHDY(db, sql, wbBjdId, sSELBJDID, ds);
                XLBJDUtils.SyncSpecCodesFromQuote(db, CurSession, wbBjdId);
            }

            // Runs only when at least one pass had rows. Setting the flag to "Y" makes the early
            // return at the top skip later calls for this pair. If both passes were empty, the
            // flag stays unset.
            if (!bValid)
            {
                SelectMatchForXLXHIDAndXLGGID();
                UpdateMLYCL(db, sql, wbBjdId, sSELBJDID, "Y");
            }
        }




        protected override void Master_OnQuery()
        {
            // Fills the query entity from the pair keys and page parameters. sJGCIDS is resolved
            // from JGBID with the "JGB" kind, and sJGFID from the BJRQ parameter.
            IntiControl();
            QueryAreaUpdate();
            entity.sWBBJDID = wbBjdId;
            entity.sBJDID = sSELBJDID;
            entity.sTargetBJDID = PageParam.GetRTrimString("BJDID").Trim();
            entity.sJGBID = PageParam.GetRTrimString("JGBID").Trim();
            entity.sJGCIDS = GetJGCIDS(PageParam.GetRTrimString("JGBID").Trim(), "JGB");
            entity.sJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));
            // When flag is 1, every filter field except sZHCPML is blanked, and sZHCPML keeps
            // whatever value it already had. Otherwise the filters are read from the combos and
            // text boxes.
            if (1 == flag)
            {
                entity.sXLXHID = "";
                entity.sXLBZID = "";
                entity.sDYDJID = "";
                entity.sXLYSID = "";
                entity.sJLDW = "";
                entity.sXD = "";
                entity.sWG = "";
                entity.sBHFCX = "";
                entity.sBJCP = "";
            }
            else
            {
                entity.sXLXHID = ModelCombo.SelectedValue.Trim();
                entity.sXLBZID = StandardCombo.SelectedValue.Trim();
                entity.sDYDJID = VoltageLevelCombo.SelectedValue.Trim();
                entity.sXLYSID = ColorCombo.SelectedValue.Trim();
                entity.sJLDW = UnitCombo.SelectedValue.Trim();
                entity.sXD = cbxXD.SelectedValue.Trim();
                entity.sWG = cbxWG.SelectedValue.Trim();
                entity.sBHFCX = ResultFilterCombo.SelectedValue.Trim();
                entity.sBJCP = ProductNameBox.Text.Trim();
                entity.sZHCPML = CatalogCodeBox.Text.Trim();
            }
            base.Master_OnQuery();
        }

        protected override void GridDataBind()
        {
            base.GridDataBind();
        }
        /// <summary>
        /// Adds no checks of its own and returns the base validation result unchanged.
        /// </summary>
        protected override bool DataLogicValid()
        {
            bool retValid = base.DataLogicValid();



            return retValid;
        }

        /// <summary>
        /// Returns false when the base save fails and true otherwise, which is the same value
        /// base.Master_OnOK returned.
        /// </summary>
        protected override bool Master_OnOK()
        {
            bool retValid = base.Master_OnOK();//修改保存
            if (!retValid) return false;
            return retValid;
        }

        /// <summary>
        /// 获取解析系统参数设置表设定是否使用定型替换等效规则
        /// </summary>
        private bool UseDxthEquivalentRules
        {
            // The configuration is re-read on every access. The result is true only when
            // EnableQuoteSerialNo, trimmed, is exactly "Y" (case-sensitive).
            get { return XLBJDUtils.GetQuoteConfigByMdId(100860043).EnableQuoteSerialNo.Trim().Equals("Y"); }
        }

        /// <summary>
        /// Returns false for a null table instead of throwing, so callers can pass row.Table
        /// directly.
        /// </summary>
        private static bool DxthTableHasColumn(DataTable dt, string columnName)
        {
            return dt != null && dt.Columns.Contains(columnName);
        }

        /// <summary>
        /// Returns an empty string for a null row, a row with no table, a missing column or DBNull;
        /// otherwise it returns the trimmed text. This lets the converters read tables that lack
        /// some columns, such as the second-pass table, which has no XLWBBJDMX_BJCP.
        /// </summary>
        private static string DxthCellTrim(DataRow row, string columnName)
        {
            if (row == null || row.Table == null || !DxthTableHasColumn(row.Table, columnName))
                return string.Empty;
            if (row[columnName] == null || row[columnName] == DBNull.Value)
                return string.Empty;
            return row[columnName].ToString().Trim();
        }

        /// <summary>
        /// Copies the detail columns into a DxthLineInfo through DxthCellTrim. Numeric fields are
        /// parsed from the trimmed text with StrToFloat. A null row, or a row with no table, yields
        /// a fresh DxthLineInfo with nothing assigned.
        /// </summary>
        private static DxthLineInfo RowToDxthLineInfo(DataRow row)
        {
            DxthLineInfo info = new DxthLineInfo();
            if (row == null || row.Table == null)
                return info;
            info.XLWBBJDMX_WBBJDID = DxthCellTrim(row, "XLWBBJDMX_WBBJDID");
            info.XLWBBJDMX_DRHH = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(DxthCellTrim(row, "XLWBBJDMX_DRHH"));
            info.XLWBBJDMX_BJDID = DxthCellTrim(row, "XLWBBJDMX_BJDID");
            info.XLWBBJDMX_BJCP = DxthCellTrim(row, "XLWBBJDMX_BJCP");
            info.XLWBBJDMX_XLXHID = DxthCellTrim(row, "XLWBBJDMX_XLXHID");
            info.XLWBBJDMX_XLGGID = DxthCellTrim(row, "XLWBBJDMX_XLGGID");
            info.XLWBBJDMX_XLBZID = DxthCellTrim(row, "XLWBBJDMX_XLBZID");
            info.XLWBBJDMX_DYDJID = DxthCellTrim(row, "XLWBBJDMX_DYDJID");
            info.XLWBBJDMX_XLYSID = DxthCellTrim(row, "XLWBBJDMX_XLYSID");
            info.XLWBBJDMX_JLDW = DxthCellTrim(row, "XLWBBJDMX_JLDW");
            info.XLWBBJDMX_BJSL = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(DxthCellTrim(row, "XLWBBJDMX_BJSL"));
            info.XLWBBJDMX_CPBJ = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(DxthCellTrim(row, "XLWBBJDMX_CPBJ"));
            info.XLWBBJDMX_BZ = DxthCellTrim(row, "XLWBBJDMX_BZ");
            return info;
        }

        /// <summary>
        /// The inverse of RowToDxthLineInfo. Only columns present in the table are written, null
        /// strings become empty strings and numbers are stored as they are. Skipping missing
        /// columns is what lets the same call serve both passes' tables.
        /// </summary>
        private static void DxthLineInfoToRow(DxthLineInfo info, DataRow row)
        {
            if (info == null || row == null || row.Table == null)
                return;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_WBBJDID"))
                row["XLWBBJDMX_WBBJDID"] = info.XLWBBJDMX_WBBJDID ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_DRHH"))
                row["XLWBBJDMX_DRHH"] = info.XLWBBJDMX_DRHH;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_BJDID"))
                row["XLWBBJDMX_BJDID"] = info.XLWBBJDMX_BJDID ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_BJCP"))
                row["XLWBBJDMX_BJCP"] = info.XLWBBJDMX_BJCP ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_XLXHID"))
                row["XLWBBJDMX_XLXHID"] = info.XLWBBJDMX_XLXHID ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_XLGGID"))
                row["XLWBBJDMX_XLGGID"] = info.XLWBBJDMX_XLGGID ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_XLBZID"))
                row["XLWBBJDMX_XLBZID"] = info.XLWBBJDMX_XLBZID ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_DYDJID"))
                row["XLWBBJDMX_DYDJID"] = info.XLWBBJDMX_DYDJID ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_XLYSID"))
                row["XLWBBJDMX_XLYSID"] = info.XLWBBJDMX_XLYSID ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_JLDW"))
                row["XLWBBJDMX_JLDW"] = info.XLWBBJDMX_JLDW ?? string.Empty;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_BJSL"))
                row["XLWBBJDMX_BJSL"] = info.XLWBBJDMX_BJSL;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_CPBJ"))
                row["XLWBBJDMX_CPBJ"] = info.XLWBBJDMX_CPBJ;
            if (DxthTableHasColumn(row.Table, "XLWBBJDMX_BZ"))
                row["XLWBBJDMX_BZ"] = info.XLWBBJDMX_BZ ?? string.Empty;
        }

        /// <summary>
        /// Drops every character from U+4E00 to U+9FFF, the CJK Unified Ideographs block, and keeps
        /// all others, including full-width punctuation. For example, "YJV电缆3*4" becomes "YJV3*4",
        /// and null becomes "".
        /// </summary>
        private static string DxthRemoveChinese(string input)
        {
            if (input == null)
                input = string.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                if (c < 0x4E00 || c > 0x9FFF)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The pattern allows an optional sign, digits, at most one dot and more digits, all
        /// optional. So "3.5" and "-2" match and "1.2.3" does not. Because every part is optional,
        /// "", "." and "-" also return true.
        /// </summary>
        private static bool DxthIsNumeric(string value)
        {
            if (value == null)
                return false;
            return System.Text.RegularExpressions.Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
        }
    }
}
#endregion
