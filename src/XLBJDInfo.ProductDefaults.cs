/*
 * Looks up defaults and choice lists for quote lines in the DBERP database, keyed by a product
 * style (XLXHID) and spec (XLGGID). For a quote (BJDID) it also builds material-list and
 * material-cost data and a map from material id to name. Each method opens its own database handle
 * and builds SQL through a SqlBuilder with named parameters, and no state is shared between
 * methods. Results are handed back in one of two ways: GetXLBZID_DYDJID fills a dictionary the
 * caller supplies, and the other methods return new lists, dictionaries, strings or a raw DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
	{
        #region XLXSBJD逻辑

        /// <summary>
        /// 根据规格获取标签点样对应关系
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="dicXLXX"></param>
        /// <param name="sBJCPFZJS"></param>
        /// <param name="sJGBIDS"></param>
        /// <param name="sJGFID"></param>
        /// <param name="sBJDID"></param>
        /// <param name="bWBBJD"></param>
        public static void GetXLBZID_DYDJID(string sXLXHID, string sXLGGID, Dictionary<string, string> dicXLXX, string sBJCPFZJS, string sJGBIDS, string sJGFID, string sBJDID, bool bWBBJD)
        {
            // sJGFID is appended to the id list so the XLXSJGBMX fallback queries filter on both:
            // "A,B" with "C" becomes "A,B,C", and "" with "C" becomes "C". Because sJGBIDS is a
            // by-value string parameter, the caller's variable is not changed.
            if(!sJGFID.Equals(""))
            {
                if (!sJGBIDS.Equals(""))
                {
                    sJGBIDS = sJGBIDS + "," + sJGFID;
                }
                else
                {
                    sJGBIDS = sJGFID;
                }
            }
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            IsqlInfo.Clear();
            // With a spec, the query takes rows for that exact spec or for a spec stored as a
            // single space. It sorts them descending so a row with the real spec normally comes
            // ahead of the blank one. Before binding, "×" in the spec is turned into "*".
            if (!sXLGGID.Trim().Equals(""))
            {
                IsqlInfo.Add(" select top 1 XLXSBJCPMRBZDY_XLBZID,XLXSBJCPMRBZDY_DYDJID from XLXSBJCPMRBZDY where XLXSBJCPMRBZDY_XLXHID=:pXLXHID ");
                IsqlInfo.Add(" and (XLXSBJCPMRBZDY_XLGGID = :pXLGGID or XLXSBJCPMRBZDY_XLGGID = ' ') order by XLXSBJCPMRBZDY_XLGGID desc ");
                IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID.Replace("×", "*");
            }else
                IsqlInfo.Add("  select top 1 XLXSBJCPMRBZDY_XLBZID,XLXSBJCPMRBZDY_DYDJID from XLXSBJCPMRBZDY where XLXSBJCPMRBZDY_XLXHID=:pXLXHID order by XLXSBJCPMRBZDY_XLGGID ");
            // Here and throughout, each ParamByName call follows the Add call whose SQL text
            // introduces that parameter.
            IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
            DataSet dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            if (dsInfo.Tables[0].Rows.Count > 0)
            {
                // A single configured default goes in under key "0" as "XLBZID*DYDJID".
                // Dictionary.Add throws on a key that already exists, so the caller must pass a
                // dictionary without key "0".
                dicXLXX.Add("0", dsInfo.Tables[0].Rows[0]["XLXSBJCPMRBZDY_XLBZID"].ToString().Trim() + "*" + dsInfo.Tables[0].Rows[0]["XLXSBJCPMRBZDY_DYDJID"].ToString().Trim());
            }
            else
            {
                // The list lookups below need both ids. If either is blank the dictionary is left
                // unchanged. A blank spec always ends here, because it already used the no-spec
                // query above.
                if (sXLXHID.Trim().Equals("") || sXLGGID.Trim().Equals(""))
                    return;
                //判断机构标准配置是否分组，默认产品标记，1：目前阶段：双交期询价内销标准产品对应机构标准人员选择系列标签点样   
                if (sBJCPFZJS.Equals("1"))
                {
                    IsqlInfo.Clear();
                    IsqlInfo.Add(" select XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
                    // The sort key gives every XLBZ row with DZSC='Y' the same value: the highest
                    // PX among those rows, or 0 if their PX values are all null. Other rows keep
                    // their own PX. Because of the LEFT JOIN, a list row with no XLBZ match gets a
                    // null key.
                    IsqlInfo.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX ");
                    IsqlInfo.Add("   from XLXSCLQD  ");
                    IsqlInfo.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                    IsqlInfo.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSCLQD_DYDJID  ");
                    IsqlInfo.Add("   where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID =:pXLGGID and XLXSCLQD_WPID = 'ZZZZ'  ");
                    // With bWBBJD set, only XLBZIDs shorter than 10 characters qualify. Otherwise,
                    // if a quote id is given, longer XLBZIDs also qualify when they appear in
                    // XLXSBJYLZDMX under an XLXSBJYLZD header with that quote id. With no quote
                    // id, the short-id rule applies alone.
                    if (bWBBJD) 
                        IsqlInfo.Add("   and len(XLXSCLQD_XLBZID) <10 ");
                    else
                    {
                        if (!sBJDID.Equals(""))
                        {
                            IsqlInfo.Add("  and (len(XLXSCLQD_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                            IsqlInfo.Add("  where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLXSCLQD_XLBZID))");
                            IsqlInfo.ParamByName("pBJDID").Value = sBJDID;
                        }
                        else
                        {
                            IsqlInfo.Add("   and len(XLXSCLQD_XLBZID) <10 ");
                        }
                    }
                    // Rows are ordered by the computed PX, then XLBZID, then the XLDYDJB sequence.
                    // This order becomes the order of the keys written at the end.
                    IsqlInfo.Add("   ORDER BY  XLBZ_PX,XLXSCLQD_XLBZID,XLDYDJB_XH ");
                    IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                    IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID;
                    dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);

                    // The fallback runs only when the XLXSCLQD query returned nothing. It replaces
                    // dsInfo, so at most one of the two results is written back.
                    if (dsInfo.Tables[0].Rows.Count <= 0)
                    {
                        IsqlInfo.Clear();
                        IsqlInfo.Add(" select XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID,");
                        IsqlInfo.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX ");
                        IsqlInfo.Add("   from XLXSJGBMX  ");
                        IsqlInfo.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                        IsqlInfo.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSJGBMX_DYDJID  ");
                        IsqlInfo.Add("   where XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID =:pXLGGID  ");
                        if (bWBBJD)
                            IsqlInfo.Add("   and len(XLXSJGBMX_XLBZID) <10 ");
                        else
                        {
                            if (!sBJDID.Equals(""))
                            {
                                IsqlInfo.Add("  and (len(XLXSJGBMX_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                                IsqlInfo.Add("  where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLXSJGBMX_XLBZID))");
                                IsqlInfo.ParamByName("pBJDID").Value = sBJDID;
                            }
                            else
                            {
                                IsqlInfo.Add("   and len(XLXSJGBMX_XLBZID) <10 ");
                            }
                        }
                        // The JGBID condition comes from CMISproDataBase.GetWhereEqual applied to
                        // the id list built at the top, which includes sJGFID.
                        IsqlInfo.Add(" and " + N_MISPRO.Utility.CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBIDS));
                        IsqlInfo.Add("   ORDER BY  XLBZ_PX,XLXSJGBMX_XLBZID,XLDYDJB_XH ");
                        IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                        IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID;
                        dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
                    }
                }
                else
                {
                    // In this order the XLXSJGBMX list, filtered by id, is the primary source. The
                    // XLXSCLQD list is the fallback.
                    IsqlInfo.Clear();
                    IsqlInfo.Add(" select XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID, ");
                    IsqlInfo.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX ");
                    IsqlInfo.Add("   from XLXSJGBMX  ");
                    IsqlInfo.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                    IsqlInfo.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSJGBMX_DYDJID  ");
                    IsqlInfo.Add("   where XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID =:pXLGGID  ");
                    if (bWBBJD) 
                        IsqlInfo.Add("   and len(XLXSJGBMX_XLBZID) <10 ");
                    else
                    {
                        if (!sBJDID.Equals(""))
                        {
                            IsqlInfo.Add("  and (len(XLXSJGBMX_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                            IsqlInfo.Add("  where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLXSJGBMX_XLBZID))");
                            IsqlInfo.ParamByName("pBJDID").Value = sBJDID;
                        }
                        else
                        {
                            IsqlInfo.Add("   and len(XLXSJGBMX_XLBZID) <10 ");
                        }
                    }
                    // The same GetWhereEqual condition on XLXSJGBMX_JGBID as in the fallback of
                    // the other branch.
                    IsqlInfo.Add(" and " + N_MISPRO.Utility.CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBIDS));
                    IsqlInfo.Add("   ORDER BY  XLBZ_PX,XLXSJGBMX_XLBZID,XLDYDJB_XH ");
                    IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                    IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID;
                    dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
                    // Runs only when the list filtered by id returned no rows.
                    if (dsInfo.Tables[0].Rows.Count <= 0)
                    {
                        IsqlInfo.Clear();
                        IsqlInfo.Add(" select XLXSCLQD_XLBZID,XLXSCLQD_DYDJID, ");
                        IsqlInfo.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX ");
                        IsqlInfo.Add("   from XLXSCLQD  ");
                        IsqlInfo.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                        IsqlInfo.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSCLQD_DYDJID  ");
                        IsqlInfo.Add("   where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID =:pXLGGID and XLXSCLQD_WPID = 'ZZZZ'  ");
                        if (bWBBJD)
                            IsqlInfo.Add("   and len(XLXSCLQD_XLBZID) <10 ");
                        else
                        {
                            if (!sBJDID.Equals(""))
                            {
                                IsqlInfo.Add("  and (len(XLXSCLQD_XLBZID) <10 or exists(select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZDMX_SQDH = XLXSBJYLZD_SQDH ");
                                IsqlInfo.Add("  where XLXSBJYLZD_BJDID =:pBJDID and XLXSBJYLZDMX_XLBZID = XLXSCLQD_XLBZID))");
                                IsqlInfo.ParamByName("pBJDID").Value = sBJDID;
                            }
                            else
                            {
                                IsqlInfo.Add("   and len(XLXSCLQD_XLBZID) <10 ");
                            }
                        }
                        IsqlInfo.Add("   ORDER BY  XLBZ_PX,XLXSCLQD_XLBZID,XLDYDJB_XH ");
                        IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                        IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID;
                        dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
                    }
                }
                ///回填界面标签点样值
                for (int i = 0; i < dsInfo.Tables[0].Rows.Count; i++)
                {
                    // Keys are "0", "1", … in query order, and values pair the first two columns:
                    // rows (B1,D1) and (B2,D2) give {"0":"B1*D1","1":"B2*D2"}. If neither query
                    // found rows, nothing is added.
                    dicXLXX.Add(i.ToString().Trim(), dsInfo.Tables[0].Rows[i][0].ToString().Trim() + "*" + dsInfo.Tables[0].Rows[i][1].ToString().Trim());
                }
            }
            
        }
        /// <summary>
        /// 获取产品标准值
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sValue"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sLY"></param>
        /// <returns></returns>
        private List<string> LoadProductValues(string sXLXHID, string sXLGGID, string sValue, string sJGBID, string sLY)
        {
            // Returns the distinct, trimmed first-column values of one lookup. sLY picks the table
            // ("XLXSCLQD" is checked before "XLXSJGBMX") and says which column sValue holds. If
            // sLY names the DYDJID column, the result is XLBZIDs. If it names XLBZID, the result
            // is DYDJIDs. If it names only the table, "1<>1" makes the result empty.
            List<string> sValueList = new List<string>();
            sValueList.Clear();
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            IsqlInfo.Clear();
            // A new DataSet has no tables. If sLY names neither table, the guard before the loop
            // sees zero tables and returns the empty list.
            DataSet dsInfo = new DataSet();
            if (sLY.Contains("XLXSCLQD"))
            {
                IsqlInfo.Clear();
                if (sLY.Contains("XLXSCLQD_DYDJID"))
                {
                    // Given a DYDJID, this select returns XLBZIDs. The next two branches return
                    // DYDJIDs.
                    IsqlInfo.Add("       SELECT  XLXSCLQD_XLBZID FROM XLXSCLQD");
                }
                else if (sLY.Contains("XLXSCLQD_XLBZID"))
                {
                    IsqlInfo.Add("       SELECT  XLXSCLQD_DYDJID FROM XLXSCLQD");
                }
                else
                {
                    IsqlInfo.Add("       SELECT  XLXSCLQD_DYDJID FROM XLXSCLQD");
                }
                
                // Spec matching goes through XLXSBJXLGGTHB: the value bound as pXLGGID is compared
                // with XLGGIDCH, and the list row is joined on XLXSBJXLGGTHB_XLGGID.
                IsqlInfo.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID");
                IsqlInfo.Add("           WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                if (sLY.Contains("XLXSCLQD_DYDJID"))
                {
                    IsqlInfo.Add("     and  XLXSCLQD_DYDJID=:pDYDJID ");
                    // An empty sValue is bound as a single space, so it matches rows whose DYDJID
                    // is stored as a space.
                    IsqlInfo.ParamByName("pDYDJID").Value = sValue.Equals("") ? " " : sValue;
                }
                else if (sLY.Contains("XLXSCLQD_XLBZID"))
                {
                    IsqlInfo.Add("     and  XLXSCLQD_XLBZID=:pXLBZID ");
                    IsqlInfo.ParamByName("pXLBZID").Value = sValue;
                }
                else
                {
                    IsqlInfo.Add("    and  1<> 1 ");
                }

                IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                // Here "*" in the spec is turned into "×" before it is compared with XLGGIDCH.
                IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
                dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            }
            else if (sLY.Contains("XLXSJGBMX"))
            {
                IsqlInfo.Clear();
                if (sLY.Contains("XLXSJGBMX_DYDJID"))
                {
                    IsqlInfo.Add("       SELECT  XLXSJGBMX_XLBZID FROM XLXSJGBMX ");
                }
                else if(sLY.Contains("XLXSJGBMX_XLBZID"))
                {
                    IsqlInfo.Add("       SELECT  XLXSJGBMX_DYDJID FROM XLXSJGBMX ");
                }
                else
                {
                    IsqlInfo.Add("       SELECT  XLXSJGBMX_DYDJID FROM XLXSJGBMX ");
                }
                IsqlInfo.Add("       LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX3 on XLXSBJXLGGTHB_MX3.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                IsqlInfo.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX3.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                // Only the XLXSJGBMX branch filters by id. In the XLXSCLQD branch sJGBID takes no
                // part.
                IsqlInfo.Add(" and " + N_MISPRO.Utility.CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                if (sLY.Contains("XLXSJGBMX_DYDJID"))
                {
                    IsqlInfo.Add("     and  XLXSJGBMX_DYDJID=:pDYDJID ");
                    IsqlInfo.ParamByName("pDYDJID").Value = sValue.Equals("") ? " " : sValue;
                }
                else if (sLY.Contains("XLXSJGBMX_XLBZID"))
                {
                    IsqlInfo.Add("      and  XLXSJGBMX_XLBZID=:pXLBZID ");
                    IsqlInfo.ParamByName("pXLBZID").Value = sValue;
                    
                }
                else
                {
                    IsqlInfo.Add("    and  1<> 1 ");
                }

                IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                // Same '*' to '×' conversion as in the XLXSCLQD branch.
                IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
                dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            }

            if (dsInfo != null && dsInfo.Tables.Count > 0 && dsInfo.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsInfo.Tables[0].Rows.Count; i++)
                {
                    // Values are kept in first-seen order, and a repeated trimmed value is
                    // skipped. For example, rows "A", "B ", "A" give ["A","B"].
                    if (!sValueList.Contains(dsInfo.Tables[0].Rows[i][0].ToString().Trim()))
                    {
                        sValueList.Add(dsInfo.Tables[0].Rows[i][0].ToString().Trim());
                    }
                }
            }
            return sValueList;
        }
        /// <summary>
        /// Same branching, parameters and de-duplication as LoadProductValues, with one difference.
        /// When sLY names the DYDJID column, this method returns XLBZ_XLBZMS from the joined XLBZ
        /// row instead of XLBZID. The XLBZID variant still returns DYDJIDs.
        /// </summary>
        private List<string> LoadItemNames(string sXLXHID, string sXLGGID, string sValue, string sJGBID, string sLY)
        {
            List<string> sValueList = new List<string>();
            sValueList.Clear();
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            IsqlInfo.Clear();
            DataSet dsInfo = new DataSet();
            if (sLY.Contains("XLXSCLQD"))
            {
                IsqlInfo.Clear();
                if (sLY.Contains("XLXSCLQD_DYDJID"))
                {
                    // This select needs the XLBZ join added below. Rows with no XLBZ match give a
                    // null column, which becomes an empty string in the list.
                    IsqlInfo.Add("       SELECT  XLBZ_XLBZMS FROM XLXSCLQD");
                }
                else if (sLY.Contains("XLXSCLQD_XLBZID"))
                {
                    IsqlInfo.Add("       SELECT  XLXSCLQD_DYDJID FROM XLXSCLQD");
                }
                else
                {
                    IsqlInfo.Add("       SELECT  XLXSCLQD_DYDJID FROM XLXSCLQD");
                }

                IsqlInfo.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID");
                // The XLBZ join is joined on the list row's XLBZID. It supplies only the XLBZMS
                // column.
                IsqlInfo.Add("       left join XLBZ on XLBZ_XLBZID=XLXSCLQD_XLBZID ");
                IsqlInfo.Add("           WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                if (sLY.Contains("XLXSCLQD_DYDJID"))
                {
                    IsqlInfo.Add("     and  XLXSCLQD_DYDJID=:pDYDJID ");
                    // An empty sValue is bound as a single space, as in LoadProductValues.
                    IsqlInfo.ParamByName("pDYDJID").Value = sValue.Equals("") ? " " : sValue;
                }
                else if (sLY.Contains("XLXSCLQD_XLBZID"))
                {
                    IsqlInfo.Add("     and  XLXSCLQD_XLBZID=:pXLBZID ");
                    IsqlInfo.ParamByName("pXLBZID").Value = sValue;
                }
                else
                {
                    IsqlInfo.Add("    and  1<> 1 ");
                }

                IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                // "*" in the spec becomes "×" before it is compared with XLGGIDCH.
                IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
                dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            }
            else if (sLY.Contains("XLXSJGBMX"))
            {
                IsqlInfo.Clear();
                if (sLY.Contains("XLXSJGBMX_DYDJID"))
                {
                    // Returns XLBZMS for the given DYDJID from the list filtered by id.
                    IsqlInfo.Add("       SELECT  XLBZ_XLBZMS FROM XLXSJGBMX ");
                }
                else if (sLY.Contains("XLXSJGBMX_XLBZID"))
                {
                    IsqlInfo.Add("       SELECT  XLXSJGBMX_DYDJID FROM XLXSJGBMX ");
                }
                else
                {
                    IsqlInfo.Add("       SELECT  XLXSJGBMX_DYDJID FROM XLXSJGBMX ");
                }
                IsqlInfo.Add("       LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX3 on XLXSBJXLGGTHB_MX3.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                // As in the XLXSCLQD branch, this join only serves the XLBZMS column.
                IsqlInfo.Add("       left join XLBZ on XLBZ_XLBZID=XLXSJGBMX_XLBZID ");
                IsqlInfo.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX3.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                // The id filter applies in this branch only.
                IsqlInfo.Add(" and " + N_MISPRO.Utility.CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                if (sLY.Contains("XLXSJGBMX_DYDJID"))
                {
                    IsqlInfo.Add("     and  XLXSJGBMX_DYDJID=:pDYDJID ");
                    IsqlInfo.ParamByName("pDYDJID").Value = sValue.Equals("") ? " " : sValue;
                }
                else if (sLY.Contains("XLXSJGBMX_XLBZID"))
                {
                    IsqlInfo.Add("      and  XLXSJGBMX_XLBZID=:pXLBZID ");
                    IsqlInfo.ParamByName("pXLBZID").Value = sValue;

                }
                else
                {
                    IsqlInfo.Add("    and  1<> 1 ");
                }

                IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                IsqlInfo.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
                dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            }

            if (dsInfo != null && dsInfo.Tables.Count > 0 && dsInfo.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsInfo.Tables[0].Rows.Count; i++)
                {
                    // De-duplicated on the trimmed value, keeping first-seen order.
                    if (!sValueList.Contains(dsInfo.Tables[0].Rows[i][0].ToString().Trim()))
                    {
                        sValueList.Add(dsInfo.Tables[0].Rows[i][0].ToString().Trim());
                    }
                }
            }
            return sValueList;
        }
        /// <summary>
        /// 获取默认询价语气
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLYSID"></param>
        /// <returns></returns>
        public static string GetDefaultYSID(string sXLXHID, string sXLGGID, string sXLYSID)
        {
            // A null or empty incoming YSID falls back to "BK". That value is returned unchanged
            // unless a qualifying row is found below.
            if (string.IsNullOrEmpty(sXLYSID))
                sXLYSID = "BK";
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            // A blank style skips the query and returns the fallback.
            if (!sXLXHID.Equals(""))
            {
                // The returned dictionary must hold the key "XXJGID". Indexing a missing key
                // throws.
                Dictionary<string, string> dicXLGGID = XLBJDUtils.GetXXJGIDByXLGGID(sXLGGID, sXLXHID);
                IsqlInfo.Add("select XLXSBJCPYS_XLYSID,");
                // Rank 1: the row has both XLJBXHID and XXJGID set, and its XXJGID equals the
                // spec's. Rank 2: XLJBXHID set, XXJGID blank. Rank 3: both blank. Any other
                // combination ranks 9999, such as a blank XLJBXHID with a set XXJGID, or a
                // non-matching XXJGID.
                IsqlInfo.Add(" case  WHEN XLXSBJCPYS_XLJBXHID<>' ' and XLXSBJCPYS_XXJGID<>' ' and XLXSBJCPYS_XXJGID=:pXXJGID then 1");
                IsqlInfo.Add("       WHEN XLXSBJCPYS_XLJBXHID<>' ' and XLXSBJCPYS_XXJGID=' ' then 2");
                IsqlInfo.Add("       WHEN XLXSBJCPYS_XLJBXHID=' ' and XLXSBJCPYS_XXJGID=' ' then 3");
                IsqlInfo.Add("  else 9999 END AS PX,");
                IsqlInfo.Add("  XLXSBJCPYS_XLJBXHID,XLXSBJCPYS_XXJGID");
                IsqlInfo.Add(" from XLXSBJCPYS");
                IsqlInfo.Add(" where 1=1");
                // Candidates must share the style's CPYT. Their XLJBXHID must be blank or equal to
                // the style's XLJBXHID in XLXHB.
                IsqlInfo.Add("   and exists(select 1 from XLXHB where XLXHB_XLXHID=:pXLXHID and XLXHB_CPYT=XLXSBJCPYS_CPYT)");
                IsqlInfo.Add("   and (XLXSBJCPYS_XLJBXHID =' '");
                IsqlInfo.Add("        or exists(select 1 from XLXHB where XLXHB_XLXHID=:pXLXHID and XLXHB_XLJBXHID=XLXSBJCPYS_XLJBXHID)) ");
                // Ties within a rank are broken by XLJBXHID and then XXJGID, so the first row is
                // the choice.
                IsqlInfo.Add(" order by PX,XLXSBJCPYS_XLJBXHID,XLXSBJCPYS_XXJGID ");
                IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
                IsqlInfo.ParamByName("pXXJGID").Value = dicXLGGID["XXJGID"];
                DataSet dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
                if (dsInfo.Tables[0].Rows.Count > 0)
                {
                    // A first row ranked 9999 means no row qualified, and the incoming or "BK"
                    // value is kept. For example, rows ranked 2 and 9999 yield the YSID of the
                    // rank-2 row.
                    if (!dsInfo.Tables[0].Rows[0]["PX"].ToString().Trim().Equals("9999"))
                    {
                        sXLYSID = dsInfo.Tables[0].Rows[0]["XLXSBJCPYS_XLYSID"].ToString().Trim();
                    }
                }
            }
            return sXLYSID;
        }

        /// <summary>
        /// 获取默认询价语气
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <returns></returns>
        public static string GetDefaultYSID(string sXLXHID, string sXLGGID)
        {
            // Passing "" makes the three-argument overload fall back to "BK".
            return XLBJDInfo.GetDefaultYSID(sXLXHID, sXLGGID, "");
        }
        /// <summary>
        /// 根据款号获取默认计量单位
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <returns></returns>
        public static string GetUnitByLevelId(string sXLXHID)
        {
            // A blank style returns "" without a query.
            if (sXLXHID.Equals(""))
                return "";
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            IsqlInfo.Clear();
            // Units are linked to the style through its XLJBXHID in XLXHB. The query has no ORDER
            // BY, so when several units match, whichever row the database returns first is used.
            IsqlInfo.Add(@"select XLXSBJCPJLDW_JLDW 
                        from XLXSBJCPJLDW
                        where exists (select 1 from XLXHB where XLXHB_XLXHID=:pXLXHID  and XLXSBJCPJLDW_XLJBXHID=XLXHB_XLJBXHID)");
            IsqlInfo.ParamByName("pXLXHID").Value = sXLXHID;
            DataSet dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            if (dsInfo.Tables[0].Rows.Count > 0)
                return dsInfo.Tables[0].Rows[0][0].ToString().Trim();
            // "" also means that no unit is configured for the style's XLJBXHID.
            return "";
        }
        /// <summary>
        /// 获取材料清单信息
        /// </summary>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        private Dictionary<string, Dictionary<string, XLCLQDLEntity>> GetCLQDTable(string sBJDID)
        {
            // Outer key is "XLXHID|XLGGID|XLBZID|DYDJID|XSSX" for each quote line. The inner key
            // is a two-digit material slot "01" to "80".
            Dictionary<string, Dictionary<string, XLCLQDLEntity>> dicCLQDLTable = new Dictionary<string, Dictionary<string, XLCLQDLEntity>>();
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            IsqlInfo.Clear();
            IsqlInfo.Add("select XLXSBJDMX_BJCP,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XSSX ");
            for (int i = 1; i <= 80; i++)
            {
                // Adds four columns for each slot with a zero-padded suffix: for i = 7 this adds
                // XLXSCLQD_SL07, XLXSCLQD_SHL07, XLXSCLQD_CLJGBL07 and XLXSCLQDWL_WLID07.
                IsqlInfo.Add(string.Format(",XLXSCLQD_SL{0},XLXSCLQD_SHL{0},XLXSCLQD_CLJGBL{0},XLXSCLQDWL_WLID{0} ", i.ToString().PadLeft(2, '0')));
            }
            // Each quote line is left-joined to its material-list row on style, spec, XLBZID and
            // DYDJID. That row is joined to XLXSCLQDWL on four keys. A line with no list row still
            // appears, with null slot columns.
            IsqlInfo.Add(@"  from XLXSBJDMX
                    left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID  and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and  XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and  XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID
                    left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXSCLQDWL_JGCZBXH=XLXSCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSCLQD_DRHH
                    where XLXSBJDMX_BJDID=:pBJDID 
                    order by XLXSBJDMX_XSSX  ");
            IsqlInfo.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            for (int i = 0; i < dsInfo.Tables[0].Rows.Count; i++)
            {
                Dictionary<string, XLCLQDLEntity> dicCLQDLInfo = new Dictionary<string, XLCLQDLEntity>();
                string sXLXHID = dsInfo.Tables[0].Rows[i]["XLXSBJDMX_XLXHID"].ToString().Trim();
                string sXLGGID = dsInfo.Tables[0].Rows[i]["XLXSBJDMX_XLGGID"].ToString().Trim();
                string sXLBZID = dsInfo.Tables[0].Rows[i]["XLXSBJDMX_XLBZID"].ToString().Trim();
                string sDYDJID = dsInfo.Tables[0].Rows[i]["XLXSBJDMX_DYDJID"].ToString().Trim();
                string sXSSX = dsInfo.Tables[0].Rows[i]["XLXSBJDMX_XSSX"].ToString().Trim();
                // XSSX is part of the key, so two quote lines with the same ids but different XSSX
                // values get separate entries.
                string sKey = sXLXHID + "|" + sXLGGID + "|" + sXLBZID + "|" + sDYDJID + "|" + sXSSX;
                // If two rows build the same key, the first row is kept and later ones are
                // skipped.
                if (!dicCLQDLTable.ContainsKey(sKey))
                {
                    for (int j = 1; j <= 80; j++)
                    {
                        string sCLS = j.ToString().PadLeft(2, '0');
                        // Each slot's quantity, loss rate and price ratio go through
                        // CMISproConvert.StrToFloat with 0 as its second argument. The WLID is
                        // taken as trimmed text.
                        double dCLSL = N_MISPRO.Utility.CMISproConvert.StrToFloat(dsInfo.Tables[0].Rows[i]["XLXSCLQD_SL" + sCLS].ToString().Trim(), 0);
                        double dCLSHL = N_MISPRO.Utility.CMISproConvert.StrToFloat(dsInfo.Tables[0].Rows[i]["XLXSCLQD_SHL" + sCLS].ToString().Trim(), 0);
                        double dCLJGBL = N_MISPRO.Utility.CMISproConvert.StrToFloat(dsInfo.Tables[0].Rows[i]["XLXSCLQD_CLJGBL" + sCLS].ToString().Trim(), 0);
                        string sWLID = dsInfo.Tables[0].Rows[i]["XLXSCLQDWL_WLID" + sCLS].ToString().Trim();
                        // Only slots with a quantity above zero become entries. Zero or negative
                        // quantities are dropped.
                        if (dCLSL > 0)
                        {
                            XLCLQDLEntity model = new XLCLQDLEntity();
                            model.MaterialListCode = sCLS;
                            model.MaterialQuantity = dCLSL;
                            model.LossRate = dCLSHL;
                            model.MaterialPriceRatio = dCLJGBL;
                            model.WLID = sWLID;
                            dicCLQDLInfo.Add(sCLS, model);
                        }
                    }
                    // A line with no positive slot adds no key. Callers therefore see no entry for
                    // it, not an empty dictionary.
                    if (dicCLQDLInfo.Count > 0)
                        dicCLQDLTable.Add(sKey, dicCLQDLInfo);
                }
            }
            return dicCLQDLTable;
        }
        /// <summary>
        /// 获取材料成本
        /// </summary>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        private DataSet GetCLCBTable(string sBJDID)
        {
            // Returns the raw DataSet without reshaping. It has six quote-line columns and three
            // columns for each slot: quantity, unit price and material id, suffixed "01" to "80".
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            IsqlInfo.Clear();
            IsqlInfo.Add(" select XLXSBJDMX_BJCP,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XSSX ");
            for (int i = 1; i <= 80; i++)
            {
                string sCLS = i.ToString().PadLeft(2, '0');
                // For example, i = 12 adds XLXSBJDCLCB_CLSL12, XLXSBJDCLCB_CLDJ12 and
                // XLXSBJDCLCB_CLID12.
                IsqlInfo.Add(string.Format(",XLXSBJDCLCB_CLSL{0},XLXSBJDCLCB_CLDJ{0},XLXSBJDCLCB_CLID{0} ", sCLS));
            }
            IsqlInfo.Add(" from XLXSBJDCLCB  ");
            // The cost table drives the query and is matched to quote lines on BJDID and XH. A
            // cost row with no matching line still appears, with null line columns. No order is
            // imposed on the rows.
            IsqlInfo.Add(" left join XLXSBJDMX on XLXSBJDMX_BJDID=XLXSBJDCLCB_BJDID and XLXSBJDMX_XH=XLXSBJDCLCB_XH  ");
            IsqlInfo.Add(" where XLXSBJDCLCB_BJDID=:pBJDID ");
            IsqlInfo.ParamByName("pBJDID").Value = sBJDID;
            return IAccessInfo.OpenDataSet(IsqlInfo);
        }
        /// <summary>
        /// 获取材料描述
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetCLMCDic()
        {
            // Maps each material id to its name across the whole XLXSBJCL table, with both values
            // trimmed.
            Dictionary<string, string> dicCLMCInfo = new Dictionary<string, string>();
            N_MISPRO.Data.TDatabase IAccessInfo = N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            N_MISPRO.Data.SqlBuilder IsqlInfo = new N_MISPRO.Data.SqlBuilder(IAccessInfo);
            IsqlInfo.Clear();
            IsqlInfo.Add(@"select XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC
                     from XLXSBJCL where 1=1 ");
            DataSet dsInfo = IAccessInfo.OpenDataSet(IsqlInfo);
            for (int i = 0; i < dsInfo.Tables[0].Rows.Count; i++)
            {
                string sBJCLID = dsInfo.Tables[0].Rows[i]["XLXSBJCL_BJCLID"].ToString().Trim();
                string sBJCLMC = dsInfo.Tables[0].Rows[i]["XLXSBJCL_BJCLMC"].ToString().Trim();
                // If trimmed ids repeat, the first name read is kept. Later duplicates are ignored
                // instead of throwing.
                if (!dicCLMCInfo.ContainsKey(sBJCLID))
                    dicCLMCInfo.Add(sBJCLID, sBJCLMC);
            }
            return dicCLMCInfo;
        }
        #endregion
    }
}
