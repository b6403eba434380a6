/*
 * Fills the detail grid's drop-down lists on demand. The grid raises GetDropListColumnItems with
 * the column name in e.EventFieldName, and this one handler answers for each column it recognises.
 * Before any list is built, it loads the pricing category, fills empty factor fields of the master
 * data set, and re-runs InitGrid, so every call rebuilds the grid setup from the master values.
 * Each branch then queries the DBERP database through one shared SqlBuilder, which is cleared
 * before each query, and appends trimmed results to e.DropDownItems. The XLBZ_XLBZMS branch also
 * passes a fresh id to GetGYKHSQL, reads V_GYKH rows under that id, and deletes them at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO.Pub;
using BraraRia.N_MISPRO.Control;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS.Public;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
public partial class XLBJDInfo : BDOBillBase
{
    /// <summary>
    /// The preamble up to the existence check runs for every column, including columns that no
    /// branch below handles. The branches are separate if statements keyed on distinct field names,
    /// so at most one of them runs per call.
    /// </summary>
    protected void grdXLBJDMX_GetDropListColumnItems(object sender, BraraRia.N_CONTROL.GetDropListColumnItemsEventArgs e)
    {
        // This category record supplies the adjust-price defaults below. It also supplies
        // QuoteCheckPattern, which orders the XLXHID list, and QuoteProductAuxCalc, which decides
        // whether XLXSCLQD or XLXSJGBMX is queried first for the spec and XLBZ lists.
        PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(e.MasterDataSet["CategoryCombo"].Trim());
        // Each flag counts as set only when its hidden field holds exactly "Y". Any other value,
        // including an empty one, passes false. The resulting list is used only by the InitGrid
        // call below.
        string sJSLMList = XLBJDUtils.GetHidJSLMList(e.MasterDataSet["CategoryCombo"].Trim(), this.IsXjyFlag.Value.Equals("Y"), this.IsSjyFlag.Value.Equals("Y"), this.IsHjyFlag.Value.Equals("Y"));
        // An empty BjdFactorBox means the factor defaults have not been loaded yet. Once it holds
        // a value, these master fields keep whatever the user or an earlier call left in them. The
        // dictionary must carry all nine keys read here, or the indexer throws.
        if (e.MasterDataSet["BjdFactorBox"].Trim().Equals(""))
        {
            Dictionary<string, string> dicBJDYZ = XLBJDUtils.GetBJDYZ(e.MasterDataSet["CategoryCombo"].Trim());
            e.MasterDataSet["BjdFactorBox"] = dicBJDYZ["BJDYZ"];
            e.MasterDataSet["txtTJYSList"] = dicBJDYZ["TJYSList"];
            e.MasterDataSet["txtYZWPIDList"] = dicBJDYZ["YZWPIDList"];
            e.MasterDataSet["txtReadOnlyYZ"] = dicBJDYZ["ReadOnlyYZ"];
            e.MasterDataSet["txtZDWPIDList"] = dicBJDYZ["ZDWPIDList"];
            e.MasterDataSet["ApprovalFactorIdBox"] = dicBJDYZ["PFYZ"];
            e.MasterDataSet["BzApprovalFactorIdBox"] = dicBJDYZ["BZPFYZ"];
            e.MasterDataSet["BomFactorBox"] = dicBJDYZ["BTYZ"];
            e.MasterDataSet["SalesAmountBox"] = dicBJDYZ["XSJEYZ"];
            // These two values come from the category record itself, not from the GetBJDYZ
            // dictionary.
            e.MasterDataSet["AdjustPriceBox"] = oBJFLXX.InvestPriceBookQuote;
            e.MasterDataSet["AdjustBjdPathBox"] = oBJFLXX.InvestQuoteAcquirePath;

        }
        // InitGrid runs after the default block, so a first call passes the freshly loaded factor
        // values rather than empty strings. Every argument is trimmed first.
        InitGrid(e.MasterDataSet["CategoryCombo"].Trim(), SalesDecimalPlaces, e.MasterDataSet["BjdFactorBox"].Trim(), e.MasterDataSet["txtYZWPIDList"].Trim(), e.MasterDataSet["AdjustPriceBox"].Trim(), e.MasterDataSet["AdjustBjdPathBox"].Trim(), e.MasterDataSet["txtReadOnlyYZ"].Trim(), e.MasterDataSet["txtZDWPIDList"].Trim()
            , e.MasterDataSet["ApprovalFactorIdBox"].Trim(), sJSLMList);
        // One database object and one builder serve every query in the method. That is why each
        // branch calls Clear before adding its own SQL text.
        TDatabase oTDataBase = TContextDatabases.GetDatabase("DBERP");
        SqlBuilder oTSQL = new SqlBuilder(oTDataBase);
        DataSet oDataSet;
        string sXLXSBJFL_XHABJCSDP = oBJFLXX.QuoteCheckPattern;
        // Doubling single quotes keeps the category id inside the quoted literal of the formatted
        // statement. The result is true when the category row has XLXSBJFL_JJZJGBXH set to 'Y',
        // and only the XLXHID branch reads it.
        bool existJJZJGB = CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from XLXSBJFL where XLXSBJFL_BJFLID='{0}' and XLXSBJFL_JJZJGBXH='Y'", e.MasterDataSet["CategoryCombo"].Trim().Replace("'", "''")));

        // This branch clears any earlier items first. If XLYSB has rows, a blank first item allows
        // the cell to be emptied, and each entry then shows "id|name" with the bare id as its
        // value. For example, id A1 with name Red gives text "A1|Red" and value "A1". With no
        // rows, the list stays empty and has no blank item.
        if (e.EventFieldName.Equals("XLXSBJDMX_XLYSID"))
        {
            oTSQL.Clear();
            oTSQL.Add(" select XLYSB_XLYSID,XLYSB_XLYSMC from XLYSB ");
            oTSQL.Add(" where 1=1 order by XLYSB_XSXH,XLYSB_XLYSID");
            oDataSet = oTDataBase.OpenDataSet(oTSQL);
            e.DropDownItems.Clear();
            if (oDataSet.Tables[0].Rows.Count > 0)
            {
                e.DropDownItems.Add(new ListItem(""));
                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                {
                    string sXLYSB_XLYSID = oDataSet.Tables[0].Rows[i]["XLYSB_XLYSID"].ToString().Trim();
                    string sXLYSB_XLYSMC = oDataSet.Tables[0].Rows[i]["XLYSB_XLYSMC"].ToString().Trim();
                    e.DropDownItems.Add(new ListItem(sXLYSB_XLYSID + "|" + sXLYSB_XLYSMC, sXLYSB_XLYSID));
                }
            }
        }

        // The configuration is read by a fixed id. When its ConsumeAllocationInput is "Y", nothing
        // is added and the list keeps whatever it already held. Unlike the XLYSID branch, this
        // branch adds without clearing e.DropDownItems first.
        if (e.EventFieldName == "XLXSBJDMX_XLXHID")
        {
            //如果没有复制型号则自己进行判断
            QuoteSettings oXLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            //如果不是根据历史报价复制的
            if (!oXLXSBJPZXX.ConsumeAllocationInput.Equals("Y"))
            {
                // The unrestricted XLXHB list is used when IsJGEJGB accepts the institution, or
                // when the category has no XLXSBJFL_JJZJGBXH flag. Otherwise ids are limited to
                // those present in the price tables built into sJGBID.
                oTSQL.Clear();
                //价格申报台的报价可以通用所有型号
                if (XLBJDUtils.IsJGEJGB(e.MasterDataSet["InstitutionCombo"].Trim()) || !existJJZJGB)
                {
                    //是排序前几个的型号
                    if (sXLXSBJFL_XHABJCSDP.Equals("Y"))
                    {
                        // Counts how often each XLXHID appears in XLXSBJDMX and sorts by that
                        // count, highest first. Ids never used get a count of 0 through isnull and
                        // fall to the end, with ties broken by id. Rows whose XLXHB_TYBZ is 'Y'
                        // are excluded, and a null value is treated as 'N'.
                        oTSQL.Add(" select XLXHB_XLXHID as XLXHID from XLXHB ");
                        oTSQL.Add("           left join ");
                        oTSQL.Add("           (select XLXSBJDMX_XLXHID as XLXHID,count(*) as CNT ");
                        oTSQL.Add("               from XLXSBJDMX where 1=1 ");
                        oTSQL.Add("               group by XLXSBJDMX_XLXHID ");
                        oTSQL.Add("           ) a on a.XLXHID=XLXHB_XLXHID ");
                        oTSQL.Add("   where isnull(XLXHB_TYBZ,'N')<>'Y' ");
                        oTSQL.Add("   order by isnull(a.CNT,0) desc,XLXHB_XLXHID ");
                    }
                    else //不是排序前几个的型号
                    {
                        // Same XLXHB_TYBZ filter as above, ordered by id alone.
                        oTSQL.Add(" select XLXHB_XLXHID as XLXHID from XLXHB where isnull(XLXHB_TYBZ,'N')<>'Y' order by XLXHB_XLXHID ");
                    }
                }
                else //非 价格申报台的报价
                {
                    //根据报价日期和拼凑的价格表ID，找出价格表对应的价格分组
                    string sJGFZID = XLBJDUtils.GetJGFID(e.MasterDataSet["QuoteDate"].Trim());

                    // The price-table list joins the institution, the class ids and the price
                    // group found for the quote date. For example, I1, "C1,C2" and G1 give
                    // "I1,C1,C2,G1". An empty ClassIdList leaves "I1,", which TrimEnd turns into
                    // "I1". TrimEnd removes only trailing commas, so an empty institution keeps a
                    // leading one, as in ",C1,C2".
                    string sJGBID = "";

                    sJGBID = e.MasterDataSet["InstitutionCombo"].Trim() + "," + e.MasterDataSet["ClassIdList"].Trim();
                    sJGBID = sJGBID.TrimEnd(',');
                    // The price group is appended only when one was found. If both earlier parts
                    // are empty, the list becomes the price group alone.
                    if (!sJGFZID.Equals(""))
                    {
                        if (!sJGBID.Equals(""))
                        {
                            sJGBID = sJGBID + "," + sJGFZID;
                        }
                        else
                        {
                            sJGBID = sJGFZID;
                        }

                    }
                    //是排序前几个的型号
                    if (sXLXSBJFL_XHABJCSDP.Equals("Y"))
                    {
                        oTSQL.Add(" select XLXHB_XLXHID as XLXHID from XLXHB ");
                        oTSQL.Add("           left join ");
                        oTSQL.Add("           (select XLXSBJDMX_XLXHID as XLXHID,count(*) as CNT ");
                        oTSQL.Add("               from XLXSBJDMX where 1=1 ");
                        oTSQL.Add("               group by XLXSBJDMX_XLXHID ");
                        oTSQL.Add("           ) a on a.XLXHID=XLXHB_XLXHID ");
                        // The joined subquery collects the distinct ids that XLXSJGBMX holds under
                        // the condition GetWhereEqual builds from sJGBID. The usage counts still
                        // decide the order.
                        oTSQL.Add(" left join (select distinct XLXSJGBMX_XLXHID from XLXSJGBMX where 1=1 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                        oTSQL.Add(" )JGB on XLXSJGBMX_XLXHID=XLXHB_XLXHID");
                        oTSQL.Add("   where isnull(XLXHB_TYBZ,'N')<>'Y' ");
                        // A left-joined id that found no price-table row is null, and ISNULL turns
                        // it into ' '. This test therefore drops those XLXHB rows, so the left
                        // join acts as a filter.
                        oTSQL.Add("   and ISNULL(XLXSJGBMX_XLXHID,' ')<>' '");
                        oTSQL.Add("   order by isnull(a.CNT,0) desc,XLXHB_XLXHID ");
                    }
                    else //不是排序前几个的型号
                    {
                        //XLXSJGBMX 匹配到了数据
                        oTSQL.Add(" select XLXHB_XLXHID as XLXHID from XLXHB ");
                        // This is the same price-table filter as the counted query above, but
                        // ordered by id only.
                        oTSQL.Add(" left join (select distinct XLXSJGBMX_XLXHID from XLXSJGBMX where 1=1 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                        oTSQL.Add(" )JGB on XLXSJGBMX_XLXHID=XLXHB_XLXHID");
                        oTSQL.Add("   where isnull(XLXHB_TYBZ,'N')<>'Y' ");
                        oTSQL.Add("   and ISNULL(XLXSJGBMX_XLXHID,' ')<>' '");
                        oTSQL.Add("   order by XLXHB_XLXHID ");
                    }
                }
                // Each id is added as both text and value. No blank first item is added here.
                oDataSet = oTDataBase.OpenDataSet(oTSQL);
                if (oDataSet.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                        e.DropDownItems.Add(new ListItem(oDataSet.Tables[0].Rows[i]["XLXHID"].ToString().Trim()));
                }
            }
        }
        //规格列表
        if (e.EventFieldName == "XLXSBJDMX_XLGGID")
        {
            // The price-table list is built exactly as in the XLXHID branch, from the same three
            // master values.
            string sJGFZID = XLBJDUtils.GetJGFID(e.MasterDataSet["QuoteDate"].Trim());

            string sJGBID = "";
            sJGBID = e.MasterDataSet["InstitutionCombo"].Trim() + "," + e.MasterDataSet["ClassIdList"].Trim();
            sJGBID = sJGBID.TrimEnd(',');
            if (!sJGFZID.Equals(""))
            {
                if (!sJGBID.Equals(""))
                {
                    sJGBID = sJGBID + "," + sJGFZID;
                }
                else
                {
                    sJGBID = sJGFZID;
                }
            }

            // When QuoteProductAuxCalc is "1", XLXSCLQD rows with XLXSCLQD_WPID 'ZZZZ' are tried
            // first and XLXSJGBMX rows under sJGBID are the fallback. Any other value reverses
            // that order. In both cases the second query runs only when the first returns no rows.
            if (oBJFLXX.QuoteProductAuxCalc.Equals("1"))
            {
                oTSQL.Clear();

                //BOM清单里的规格结果以新的为准

                oTSQL.Add(" select distinct XLXSCLQD_XLGGID,XLGGB_XH from XLXSCLQD ");
                oTSQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSCLQD_XLXHID ");
                oTSQL.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID ");
                // The spec id is mapped through XLXSBJXLGGTHB to XLGGB only to obtain XLGGB_XH for
                // ordering. The XLGGB row must also match the XLXHB_XLGGJDGZ of the row's XLXHID,
                // with null read as '0'. An unmatched spec keeps a null XLGGB_XH but is still
                // listed.
                oTSQL.Add(" left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                oTSQL.Add(" where 1=1 ");
                oTSQL.Add("   and XLXSCLQD_XLXHID=:pXLXHID ");
                oTSQL.Add("   and XLXSCLQD_WPID='ZZZZ'");
                oTSQL.Add("   order by XLGGB_XH, XLXSCLQD_XLGGID ");
                // The specs listed depend on the XLXHID already chosen in the current grid row.
                // The same parameter name is reset after every Clear.
                oTSQL.ParamByName("pXLXHID").Value = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
                oDataSet = oTDataBase.OpenDataSet(oTSQL);
                //BOM为空则取价格板
                if (!(oDataSet.Tables[0].Rows.Count > 0))
                {
                    oTSQL.Clear();

                    //BOM清单里的规格结果以新的为准

                    oTSQL.Add(" select distinct XLXSJGBMX_XLGGID,XLGGB_XH from XLXSJGBMX  ");
                    // XLXSBJXLGGTHB is given an alias here. isnull maps a missing replacement spec
                    // to ' ', so the XLGGB join finds nothing and XLGGB_XH stays null.
                    oTSQL.Add(" left join XLXSBJXLGGTHB XLXSBJXLGGTHB_GG1 on XLXSBJXLGGTHB_GG1.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                    oTSQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                    oTSQL.Add(" left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_GG1.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                    oTSQL.Add(" where 1=1 ");
                    oTSQL.Add("   and XLXSJGBMX_XLXHID=:pXLXHID ");
                    oTSQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                    oTSQL.Add("   order by XLGGB_XH,XLXSJGBMX_XLGGID ");
                    oTSQL.ParamByName("pXLXHID").Value = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
                    oDataSet = oTDataBase.OpenDataSet(oTSQL);
                }
            }
            else
            {
                oTSQL.Clear();

                //BOM清单里的规格结果以新的为准
                oTSQL.Add(" select distinct XLXSJGBMX_XLGGID,XLGGB_XH from XLXSJGBMX ");
                oTSQL.Add(" left join XLXSBJXLGGTHB XLXSBJXLGGTHB_GG2 on XLXSBJXLGGTHB_GG2.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                oTSQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                oTSQL.Add(" left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_GG2.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                oTSQL.Add(" where 1=1 ");
                oTSQL.Add("   and XLXSJGBMX_XLXHID=:pXLXHID ");
                oTSQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                oTSQL.Add("   order by XLGGB_XH,XLXSJGBMX_XLGGID ");
                oTSQL.ParamByName("pXLXHID").Value = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
                oDataSet = oTDataBase.OpenDataSet(oTSQL);
                if (!(oDataSet.Tables[0].Rows.Count > 0))
                {
                    oTSQL.Clear();

                    oTSQL.Add(" select distinct XLXSCLQD_XLGGID,XLGGB_XH from XLXSCLQD  ");
                    oTSQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSCLQD_XLXHID ");
                    oTSQL.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID ");
                    oTSQL.Add(" left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                    oTSQL.Add(" where 1=1 ");
                    oTSQL.Add("   and XLXSCLQD_XLXHID=:pXLXHID ");
                    oTSQL.Add("   and XLXSCLQD_WPID='ZZZZ'");
                    oTSQL.Add("   order by XLGGB_XH, XLXSCLQD_XLGGID ");
                    oTSQL.ParamByName("pXLXHID").Value = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
                    oDataSet = oTDataBase.OpenDataSet(oTSQL);
                }
            }
            // Column 0 holds the spec id in all four queries, so one loop serves whichever query
            // ran last. Items are appended without clearing the list and without a blank first
            // item.
            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                {
                    e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim());
                }
            }




        }

        //综合查询
        if (e.EventFieldName == "XLXSBJDMX_ZHCPMLMC")
        {
            oTSQL.Clear();
            // Lists every XLXSCPML name whose XLXSCPML_CPMLLX is 'Y'. There is no ORDER BY, so the
            // database decides the order of the items.
            oTSQL.Add("select XLXSCPML_CPMLMC from XLXSCPML where XLXSCPML_CPMLLX='Y' ");
            oDataSet = oTDataBase.OpenDataSet(oTSQL);
            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                {
                    e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim());
                }
            }
        }

        //关于客户的报价
        if (e.EventFieldName == "XLBZGYKHDZB_GYKH")
        {
            // The row's XLXSBJDMX_XLBZID cell may hold "id|text". Only the part before the first
            // '|' is kept, so "B01|desc" becomes "B01", and a value without '|' is used whole.
            string sXLBZ_XLBZID = e.RowData["XLXSBJDMX_XLBZID"].ToString().Trim();


            sXLBZ_XLBZID = sXLBZ_XLBZID.Split('|')[0].Trim();
            oTSQL.Clear();
            oTSQL.Add("select XLBZGYKHDZB_GYKH from XLBZGYKHDZB where XLBZGYKHDZB_XLBZID=:pXLBZID");
            oTSQL.ParamByName("pXLBZID").Value = sXLBZ_XLBZID;
            oDataSet = oTDataBase.OpenDataSet(oTSQL);
            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                {
                    e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim());
                }
            }
        }

        //报价备注
        if (e.EventFieldName == "XLBZ_XLBZMS")
        {
            // The XLBZ list depends on the row's XLXHID and spec. The DYDJID value read below
            // decides whether LoadItemNames is consulted for marking entries.
            string sXLXHB_XLXHID = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
            string sXLGGB_XLGGID = e.RowData["XLXSBJDMX_XLGGID"].ToString().Trim();
            string sXLBZ_XLBZID = e.RowData["XLXSBJDMX_XLBZID"].ToString().Trim();
            sXLBZ_XLBZID = sXLBZ_XLBZID.Split('|')[0].Trim();


            string sDYDJID = e.RowData["XLXSBJDMX_DYDJID"].ToString().Trim();
            sDYDJID = sDYDJID.Split('|')[0].Trim();


            string sJGFZID = XLBJDUtils.GetJGFID(e.MasterDataSet["QuoteDate"].Trim());
            string sJGBID = "";
            // txtKHID wins whenever the key exists, even when its value is empty. CustomerCode,
            // passed through GetKHID, is used only when that key is absent. With neither key, the
            // code stays empty.
            string sGYSDM = string.Empty;

            //处理新的客户字段未选择的情况
            if (e.MasterDataSet.ContainsKey("txtKHID"))
                sGYSDM = e.MasterDataSet["txtKHID"].Trim();
            else if (e.MasterDataSet.ContainsKey("CustomerCode"))
                sGYSDM = GetKHID(e.MasterDataSet["CustomerCode"].Trim());


            // The new key is one above the current largest V_GYKH_ID. GetGYKHSQL receives it, the
            // prefix test binds it as pGYKHID, and the delete at the end uses it.
            int id = CMISproDataBase.GetMaxXH("DBERP", "V_GYKH", "V_GYKH_ID", "") + 1;
            // When GetGYKHSQL returns null or an empty string, the filter falls back to remarks
            // whose XLBZ_DZSC is not 'Y', with null read as 'N'.
            string sWhere = GetGYKHSQL(sGYSDM, id);
            if (string.IsNullOrEmpty(sWhere))
                sWhere = " and isnull(XLBZ_DZSC,'N')='N' ";
            // Marks where the final result came from: 1 means the XLXSCLQD query and 2 means the
            // XLXSJGBMX query. Further down, the variable is reset to 0 and set to 3 when a linked
            // remark is missing from listRes.
            int bXLXSCLQD = 0;
            List<string> listRes = new List<string>();
            listRes.Clear();
            oTSQL.Clear();
            // Linked remarks are looked up only when both the row's XLXHID and its spec are filled
            // in. Otherwise the plain XLBZ list near the end of the method is used.
            if (!sXLXHB_XLXHID.Equals("") && !sXLGGB_XLGGID.Equals(""))
            {
                sJGBID = "";
                sJGBID = e.MasterDataSet["InstitutionCombo"].Trim() + "," + e.MasterDataSet["ClassIdList"].Trim();
                sJGBID = sJGBID.TrimEnd(',');
                if (!sJGFZID.Equals(""))
                {
                    if (!sJGBID.Equals(""))
                    {
                        sJGBID = sJGBID + "," + sJGFZID;
                    }
                    else
                    {
                        sJGBID = sJGFZID;
                    }
                }

                // With QuoteProductAuxCalc "1", the XLXSCLQD query runs first. The XLXSJGBMX query
                // replaces it when its first sorted row has PX 1, which means no linked remark was
                // found.
                if (oBJFLXX.QuoteProductAuxCalc.Equals("1"))
                {
                    bXLXSCLQD = 1;

                    oTSQL.Clear();
                    //修改备注列表为和价格表关联，价格表以去掉‘ ’后的规格 进行关联

                    //新增客户关连备注查询条件
                    //如果客户维护了备注则按照客户的维护的备注查询
                    //如果客户没有维护，则按照通用备注查询

                    oTSQL.Add(" select  a.XLBZ_XLBZMS,a.PX from ");
                    // The union returns remarks linked to this XLXHID and spec through XLXSCLQD
                    // with PX 0, and unlinked remarks with PX 1. Sorting by PX, then XLBZ_PX, then
                    // text keeps the linked remarks on top.
                    oTSQL.Add("   ( ");
                    oTSQL.Add("       SELECT DISTINCT XLBZ_XLBZMS, ");
                    // Every remark with XLBZ_DZSC 'Y' takes the largest XLBZ_PX among such
                    // remarks, or 0 if there are none. For example, PX values 3 and 7 both become
                    // 7, so these remarks sort as one group.
                    oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                    oTSQL.Add("       0 as PX FROM XLXSCLQD");
                    oTSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                    oTSQL.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID  ");
                    // The spec is matched on XLXSBJXLGGTHB_XLGGIDCH, not on XLXSCLQD_XLGGID
                    // directly. sWhere applies only to this linked part.
                    oTSQL.Add("       WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ'  ");
                    if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                    oTSQL.Add("   UNION ALL ");
                    oTSQL.Add("       SELECT XLBZ_XLBZMS, ");
                    oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                    oTSQL.Add("       1 as PX FROM XLBZ");
                    // The second part keeps XLBZ rows with no XLXSCLQD link for this pair, and
                    // only those whose XLBZ_DZSC is not 'Y'.
                    oTSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSCLQD left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID where XLXSCLQD_XLBZID= XLBZ_XLBZID ");
                    oTSQL.Add("        and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                    oTSQL.Add("   ) and isnull(XLBZ_DZSC,'N')='N' ");
                    if (!string.IsNullOrEmpty(sWhere))
                    {
                        oTSQL.Add("   UNION ALL ");
                        oTSQL.Add("       SELECT XLBZ_XLBZMS, ");
                        oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                        oTSQL.Add("       1 as PX FROM XLBZ");
                        oTSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSCLQD left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID where XLXSCLQD_XLBZID= XLBZ_XLBZID ");
                        oTSQL.Add("        and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                        oTSQL.Add("   )  ");
                        // The third part adds unlinked remarks whose XLBZ_XLBZLXMC starts with a
                        // V_GYKH_GYKH value stored under the key, right-trimmed and followed by
                        // '/'. For example, "K01 " gives the pattern "K01/%", which matches
                        // "K01/abc".
                        oTSQL.Add("  and exists(select 1 from V_GYKH where V_GYKH_ID=:pGYKHID and XLBZ_XLBZLXMC like  rtrim(V_GYKH_GYKH)+  '/%')  ");
                    }
                    oTSQL.Add("   ) a ");
                    oTSQL.Add("   order by PX,a.XLBZ_PX,a.XLBZ_XLBZMS ");
                    oTSQL.ParamByName("pXLXHID").Value = sXLXHB_XLXHID;
                    // Every '*' in the spec becomes '×' before comparison, so "3*2.5" is matched
                    // as "3×2.5". pGYKHID is bound only in this query and not in the XLXSJGBMX
                    // ones.
                    oTSQL.ParamByName("pXLGGID").Value = sXLGGB_XLGGID.Replace('*', '×');
                    oTSQL.ParamByName("pGYKHID").Value = id;
                    oDataSet = oTDataBase.OpenDataSet(oTSQL);
                    if (oDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Rows are sorted by PX, so a first row with PX 1 means no PX 0 row
                        // exists. An empty result skips this switch and keeps state 1 with no
                        // rows.
                        if (oDataSet.Tables[0].Rows[0][1].ToString().Trim().Equals("1"))
                        {
                            bXLXSCLQD = 2;
                            oTSQL.Clear();
                            //修改备注列表为和价格表关联，价格表以去掉‘ ’后的规格 进行关联

                            //新增客户关连备注查询条件

                            //如果客户维护了备注则按照客户的维护的备注查询
                            //如果客户没有维护，则按照通用备注查询

                            oTSQL.Add(" select  a.XLBZ_XLBZMS,a.PX from   ");
                            // This is the XLXSJGBMX version of the union, restricted to the sJGBID
                            // price tables. Unlike the XLXSCLQD query, it appends sWhere to both
                            // parts and has no customer-prefix part.
                            oTSQL.Add("   ( ");
                            oTSQL.Add("       SELECT DISTINCT XLBZ_XLBZMS, ");
                            oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                            oTSQL.Add("       0 as PX FROM XLXSJGBMX ");
                            oTSQL.Add("       LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX1 on XLXSBJXLGGTHB_MX1.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                            oTSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                            oTSQL.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX1.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                            oTSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                            if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                            oTSQL.Add("   UNION ALL ");
                            oTSQL.Add("       SELECT XLBZ_XLBZMS, ");
                            oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                            oTSQL.Add("       1 as PX FROM XLBZ ");
                            oTSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSJGBMX ");
                            oTSQL.Add("        left join XLXSBJXLGGTHB XLXSBJXLGGTHB_MX1N on XLXSBJXLGGTHB_MX1N.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                            oTSQL.Add("        where XLXSJGBMX_XLBZID= XLBZ_XLBZID   ");
                            oTSQL.Add("        and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX1N.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                            oTSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                            oTSQL.Add("   ) ");
                            // Placed after the closing bracket of the not-exists subquery, this
                            // sWhere filters the PX 1 remarks themselves.
                            if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                            oTSQL.Add("   ) a ");
                            oTSQL.Add("   order by PX,a.XLBZ_PX,a.XLBZ_XLBZMS ");
                            oTSQL.ParamByName("pXLXHID").Value = sXLXHB_XLXHID;
                            oTSQL.ParamByName("pXLGGID").Value = sXLGGB_XLGGID.Replace('*', '×');
                            oDataSet = oTDataBase.OpenDataSet(oTSQL);
                        }
                    }
                }
                else
                {

                    // With any other QuoteProductAuxCalc value, the price-table query runs first
                    // and sets state 2.
                    bXLXSCLQD = 2;
                    oTSQL.Clear();
                    //修改备注列表为和价格表关联，价格表以去掉‘ ’后的规格 进行关联

                    //新增客户关连备注查询条件
                    //如果客户维护了备注则按照客户的维护的备注查询
                    //如果客户没有维护，则按照通用备注查询

                    oTSQL.Add(" select  a.XLBZ_XLBZMS,a.PX from   ");
                    oTSQL.Add("   ( ");
                    oTSQL.Add("       SELECT DISTINCT XLBZ_XLBZMS, ");
                    oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                    oTSQL.Add("       0 as PX FROM XLXSJGBMX ");
                    oTSQL.Add("       LEFT JOIN XLXSBJXLGGTHB XLXSBJXLGGTHB_MX2 on XLXSBJXLGGTHB_MX2.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                    oTSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                    oTSQL.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX2.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                    oTSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                    if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                    oTSQL.Add("   UNION ALL ");
                    oTSQL.Add("       SELECT XLBZ_XLBZMS,");
                    oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                    oTSQL.Add("       1 as PX FROM XLBZ ");
                    oTSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSJGBMX ");
                    oTSQL.Add("        left join XLXSBJXLGGTHB XLXSBJXLGGTHB_MX2N on XLXSBJXLGGTHB_MX2N.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                    oTSQL.Add("        where XLXSJGBMX_XLBZID= XLBZ_XLBZID   ");
                    oTSQL.Add("        and XLXSJGBMX_XLXHID=:pXLXHID and XLXSBJXLGGTHB_MX2N.XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                    oTSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
                    oTSQL.Add("   ) ");
                    if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                    oTSQL.Add("   ) a ");
                    oTSQL.Add("   order by PX,a.XLBZ_PX,a.XLBZ_XLBZMS ");
                    oTSQL.ParamByName("pXLXHID").Value = sXLXHB_XLXHID;
                    oTSQL.ParamByName("pXLGGID").Value = sXLGGB_XLGGID.Replace('*', '×');
                    oDataSet = oTDataBase.OpenDataSet(oTSQL);

                    if (oDataSet.Tables[0].Rows.Count > 0)
                    {
                        if (oDataSet.Tables[0].Rows[0][1].ToString().Trim().Equals("1"))
                        {
                            // Switching to the XLXSCLQD source sets state 1, so LoadItemNames
                            // later reads XLXSCLQD_DYDJID. This fallback applies sWhere to both
                            // parts and has no customer-prefix part.
                            bXLXSCLQD = 1;
                            oTSQL.Clear();
                            //修改备注列表为和价格表关联，价格表以去掉‘ ’后的规格 进行关联
                            //新增客户关连备注查询条件

                            //标志位等于2的时候会进入客户自定义备注和通用备注的过滤，进入客户BOM备注没有进行过滤，所以需要将这个标志位等于一

                            //如果客户维护了备注则按照客户的维护的备注查询
                            //如果客户没有维护，则按照通用备注查询
                            oTSQL.Add(" select  a.XLBZ_XLBZMS,a.PX from ");
                            oTSQL.Add("   ( ");
                            oTSQL.Add("       SELECT DISTINCT XLBZ_XLBZMS, ");
                            oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                            oTSQL.Add("       0 as PX FROM XLXSCLQD");
                            oTSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                            oTSQL.Add("       left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID ");
                            oTSQL.Add("       WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                            if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                            oTSQL.Add("   UNION ALL ");
                            oTSQL.Add("       SELECT XLBZ_XLBZMS, ");
                            oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX, ");
                            oTSQL.Add("       1 as PX FROM XLBZ");
                            oTSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSCLQD left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID where XLXSCLQD_XLBZID= XLBZ_XLBZID ");
                            oTSQL.Add("        and XLXSCLQD_XLXHID=:pXLXHID and XLXSBJXLGGTHB_XLGGIDCH  = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                            oTSQL.Add("   ) ");
                            if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                            oTSQL.Add("   ) a ");
                            oTSQL.Add("   order by PX,a.XLBZ_PX,a.XLBZ_XLBZMS ");
                            oTSQL.ParamByName("pXLXHID").Value = sXLXHB_XLXHID;
                            oTSQL.ParamByName("pXLGGID").Value = sXLGGB_XLGGID.Replace('*', '×');
                            oDataSet = oTDataBase.OpenDataSet(oTSQL);
                        }
                    }
                }

                // The list is cleared only here and in the plain branch. The earlier branches of
                // this method append without clearing.
                e.DropDownItems.Clear();
                if (oDataSet.Tables[0].Rows.Count > 0)
                {
                    //第一条加空
                    if (CheckModule("102579008"))
                    {
                        // The blank first item depends on CheckModule accepting the given module
                        // code. It is added only when the query returned rows.
                        e.DropDownItems.Add("");
                    }
                    // LoadItemNames is consulted only when the row has a DYDJID. The column passed
                    // to it follows the source that produced the final rows, so listRes stays
                    // empty when DYDJID is blank.
                    if (!sDYDJID.Equals(""))
                    {
                        if (1 == bXLXSCLQD)
                        {
                            listRes = LoadItemNames(sXLXHB_XLXHID, sXLGGB_XLGGID, sDYDJID, sJGBID, "XLXSCLQD_DYDJID");
                        }
                        else if (2 == bXLXSCLQD)
                        {
                            listRes = LoadItemNames(sXLXHB_XLXHID, sXLGGB_XLGGID, sDYDJID, sJGBID, "XLXSJGBMX_DYDJID");
                        }
                    }
                    // The state is reset here so the same variable can signal, through the value
                    // 3, that a linked remark is missing from listRes.
                    bXLXSCLQD = 0;
                    // Without listRes, linked (PX 0) remarks get the suffix "(*)" and the rest are
                    // listed bare, in the query's order.
                    if (listRes.Count == 0)
                    {
                        for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                        {
                            if (oDataSet.Tables[0].Rows[i][1].ToString().Trim().Equals("0"))
                            {
                                e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim()+ "(*)");
                            }
                            else
                            {
                                e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim());
                            }
                        }
                    }
                    else
                    {
                        // The scan stops at the first linked remark whose text is not in listRes.
                        // If every linked remark is in listRes, the state stays 0 and the output
                        // matches the no-listRes case.
                        for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                        {

                            if (oDataSet.Tables[0].Rows[i][1].ToString().Trim().Equals("0"))
                            {
                                if (!listRes.Contains(oDataSet.Tables[0].Rows[i][0].ToString().Trim()))
                                {
                                    bXLXSCLQD = 3;
                                    break;
                                }
                            }

                        }
                        // Linked remarks found in listRes come first with the suffix "(**)",
                        // followed by the remaining linked remarks with "(*)" and then the
                        // unlinked ones. For example, linked A and B with listRes {A} give
                        // "A(**)", "B(*)", and then the PX 1 rows.
                        if (3 == bXLXSCLQD)
                        {
                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                            {
                                if (oDataSet.Tables[0].Rows[i][1].ToString().Trim().Equals("0"))
                                {
                                    if (listRes.Contains(oDataSet.Tables[0].Rows[i][0].ToString().Trim()))
                                    {
                                        e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim()+"(**)");
                                    }
                                }

                            }
                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                            {
                                if (oDataSet.Tables[0].Rows[i][1].ToString().Trim().Equals("0"))
                                {
                                    if (!listRes.Contains(oDataSet.Tables[0].Rows[i][0].ToString().Trim()))
                                    {
                                        e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim() + "(*)");
                                    }
                                }
                                else
                                {
                                    e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim() );
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                            {
                                if (oDataSet.Tables[0].Rows[i][1].ToString().Trim().Equals("0"))
                                {
                                    e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim() + "(*)");
                                }
                                else
                                {
                                    e.DropDownItems.Add(oDataSet.Tables[0].Rows[i][0].ToString().Trim());
                                }
                            }
                        }
                    }


                }
            }
            else
            {
                // Lists all XLBZ remarks that pass sWhere, with no link to XLXHID or spec and no
                // suffixes. Ordering by XLBZ_DZSC first groups the two kinds of remark apart.
                oTSQL.Clear();
                //如果部分型号、规格为空则按照客户自定义备注>通用备注查询
                oTSQL.Add(" select XLBZ_XLBZMS, ");
                oTSQL.Add("       case when XLBZ_DZSC='Y' then (select isnull(MAX(XLBZ_PX),0) from XLBZ where XLBZ_DZSC = 'Y' ) else XLBZ_PX end as XLBZ_PX ");
                oTSQL.Add("   from XLBZ ");
                oTSQL.Add(" where 1=1 ");
                if (!string.IsNullOrEmpty(sWhere)) oTSQL.Add(sWhere);
                oTSQL.Add("  order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZMS");
                oDataSet = oTDataBase.OpenDataSet(oTSQL);
                e.DropDownItems.Clear();
                if (oDataSet.Tables[0].Rows.Count > 0)
                {
                    //第一条加空
                    if (CheckModule("102579008"))
                    {
                        e.DropDownItems.Add("");
                    }
                    for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                        e.DropDownItems.Add(oDataSet.Tables[0].Rows[i]["XLBZ_XLBZMS"].ToString().Trim());
                }
            }
            //清除临时表数据
            oTSQL.Clear();
            // Runs after either path of this branch and removes the V_GYKH rows stored under the
            // key that the customer-prefix test read.
            oTSQL.Add("delete from V_GYKH");
            oTSQL.Add("where V_GYKH_ID = :pID");
            oTSQL.ParamByName("pID").Value = id;
            oTDataBase.ExecSQL(oTSQL);
        }
    }

    
}
}
