/*
 * Prechecks a batch of imported unsecured quote detail rows before they are brought into the
 * selected quote. When the source is BJWL, it first rejects the batch if any row's material code
 * fails to match a cable material record, and it shows the first bad row's DRHH. It then loads the
 * batch, fills the known model, spec and voltage id lists, and looks for rows with no price-list
 * entry, setting four 0/1 flags. If any flag is set, a confirmation dialog opens with the flags
 * and price-list ids; otherwise the close flag is set and btnDRMX_Click runs the import directly.
 */
using System;
using System.Data;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;


namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// The batch is identified by two keys: the unsecured quote id from the text box and the
        /// quote id from the SELBJDID page parameter. Every query below filters on both.
        /// </summary>
        protected void btnDRBJDMX_Click(object sender, EventArgs e)
        {
            //导入系列无保报价单明细
            string sWBBJDID = txtWBBJDID.Text.Trim();
            string sXLBJDID = XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("SELBJDID"));


            // One SqlBuilder is reused for every query here, and each query begins with Clear
            // before its text is added.
            TDatabase dataBase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dataBase);

            //导入报价物料时，其他报价的无保报价单明细中可能存在对应的明细，但不完全匹配，
            //需要加入提示，与其他报价的明细进行匹配。

            string sMsg = "";

            if (bidSource.Equals("BJWL"))
            {
                sql.Clear();
                sql.Add("select XLWBBJDMX_DRHH");
                sql.Add("   from XLWBBJDMX  ");
                sql.Add("where XLWBBJDMX_WBBJDID=:pWBBJDID   ");
                sql.Add("  and XLWBBJDMX_BJDID=:pBJDID ");
                // Only rows that carry a material code are checked. Null is turned into a single
                // space, so null and blank codes are both skipped.
                sql.Add("  and isnull(XLWBBJDMX_WLID,' ')<>' '  ");
                // A row is returned when no XLXLB cable record has the same material id with a
                // matching model, spec, standard, voltage and color.
                sql.Add("  and not exists(select 1 from XLXLB   ");
                sql.Add("    left join XSBJXHTH on XSBJXHTH_XLXHID=XLXLB_XLXHID   ");
                sql.Add("    left join XLXSBJXLGGTHB XLXSBJXLGGTHB_BJWL on XLXSBJXLGGTHB_BJWL.XLXSBJXLGGTHB_XLGGID=XLWBBJDMX_XLGGID ");
                sql.Add("    where XLWBBJDMX_WLID=XLXLB_WLID  ");
                // The model is compared through the substitute table when a substitute exists,
                // otherwise directly. The spec must equal the XLGGIDCH mapped from the row's spec,
                // or the row's own spec when there is no mapping.
                sql.Add("          and XLWBBJDMX_XLXHID=case when isnull(XSBJXHTH_BJXLXHID,' ') = ' ' then XLXLB_XLXHID else XSBJXHTH_BJXLXHID end   ");
                sql.Add("          and isnull(XLXSBJXLGGTHB_BJWL.XLXSBJXLGGTHB_XLGGIDCH,XLWBBJDMX_XLGGID)=XLXLB_XLGGID  ");
                sql.Add("          and XLWBBJDMX_XLBZID=XLXLB_XLBZID  ");
                sql.Add("          and XLWBBJDMX_DYDJID=XLXLB_DYDJID   ");
                sql.Add("          and XLWBBJDMX_XLYSID=XLXLB_XLYSID)   ");
                sql.ParamByName("pWBBJDID").Value = sWBBJDID;
                sql.ParamByName("pBJDID").Value = sXLBJDID;
                DataSet dsXLWBBJDMX = dataBase.OpenDataSet(sql);

                // Only the first returned row's DRHH goes into the message. The method then
                // returns before any later check, so no import is started while a mismatch
                // remains.
                if(dsXLWBBJDMX.Tables[0].Rows.Count>0)
                {
                    sMsg = "行号【"+ dsXLWBBJDMX.Tables[0].Rows[0][0].ToString().Trim()+ "】的物料编码与型号、规格、标准、电压等级、颜色不匹配，不是合法的线缆物料，请修正或清空物料编码后重试！";
                    ShowMessage(sMsg);
                    return;
                }
            }


            sql.Clear();
            // Loads every row of the batch. The loop below reads BJCP, XLXHID, XLGGID and DYDJID
            // from these rows.
            sql.Add("select XLWBBJDMX_BJDID,XLWBBJDMX_WBBJDID,XLWBBJDMX_WLID, XLWBBJDMX_DRHH, ");
            sql.Add("   XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID,XLWBBJDMX_DYDJID,XLWBBJDMX_XLYSID,XLWBBJDMX_BJCP,  ");
            sql.Add("   XLWBBJDMX_JLDW,XLWBBJDMX_BJSL,XLWBBJDMX_CPBJ,XLWBBJDMX_BZ,   ");
            sql.Add("   XLWBBJDMX_WHR,XLWBBJDMX_WHRID,XLWBBJDMX_WHSJ   ");
            sql.Add(" from XLWBBJDMX ");
            sql.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
            sql.ParamByName("pWBBJDID").Value = sWBBJDID;
            sql.ParamByName("pBJDID").Value = sXLBJDID;
            DataSet dsWBLBJDMX = dataBase.OpenDataSet(sql);


            // These calls fill the modelIdList, specIdList and voltageIdList fields that the loop
            // uses as lookups. They receive the same builder, and the next query clears it before
            // use.
            GetXLXHIDList(dataBase, sql, ref modelIdList);
            GetXLGGIDList(dataBase, sql, ref specIdList);
            GetDYDJIDList(dataBase, sql, ref voltageIdList);

            string sHH = "";
            string sXLWLCPID = "";
            string sXLXHID = "";
            string sXLGGID = "";
            string sDYDJID = "";
            int signXLXHID = 0;
            int signXLGGID = 0;
            int signDYDJID = 0;
            int signGMXLXSCLQD = 0;

            //检查是否存在系列系数裁料清单
            sql.Clear();
            // Collects rows that have no price entry. A null standard or voltage is compared as a
            // single space, so it can match blank price-list columns.
            sql.Add(" select XLWBBJDMX_DRHH,XLWBBJDMX_XLXHID,XLWBBJDMX_XLGGID,XLWBBJDMX_DYDJID  from XLWBBJDMX ");
            sql.Add("   where 1 = 1 ");
            sql.Add("  and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");

            string sJGBID = PageParam.GetRTrimString("JGBID").Trim();
            // sJGFID is derived from the BJRQ page parameter. When it is empty, the extra
            // price-list filter is not added and pJGFID is not bound.
            string sJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));
            string sJGCIDS = GetJGCIDS(sJGBID, "JGB");

            //特殊判断：鉴于XSTHJGE是集团小组情况，该小组中清单名称是空档的材料也应该视为物料，要查询出其他组的价格表
            if (XLBJDUtils.IsJGEJGB(sJGBID))
                sql.Add(" and not exists (select 1 from XLXSCLQD WHERE XLXSCLQD_WPID='ZZZZ' and XLXSCLQD_XLXHID=XLWBBJDMX_XLXHID and XLXSCLQD_XLGGID = XLWBBJDMX_XLGGID and XLXSCLQD_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");
            else
            {
                // With no ids in sJGCIDS, only the single price list bound as pJGBID is searched.
                // Otherwise the ids in sJGCIDS are written into the text through GetWhereEqual,
                // and no pJGBID placeholder exists.
                if (sJGCIDS.Equals(""))
                {
                    sql.Add(" and not exists (select 1 from XLXSJGBMX WHERE XLXSJGBMX_JGBID = :pJGBID and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID and XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");
                }
                else
                {
                    sql.Add(" and not exists (select 1 from XLXSJGBMX WHERE " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS) + " and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID and XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");
                }
            }

            // Both filters are not-exists tests, so a row counts as unpriced only when it is
            // missing from the main price list(s) and also from the sJGFID list.
            if (!sJGFID.Equals(""))
                sql.Add(" and not exists (select 1 from XLXSJGBMX WHERE XLXSJGBMX_JGBID = :pJGFID and XLXSJGBMX_XLXHID=XLWBBJDMX_XLXHID and XLXSJGBMX_XLGGID = XLWBBJDMX_XLGGID and XLXSJGBMX_XLBZID=isnull(XLWBBJDMX_XLBZID,' ') and XLXSJGBMX_DYDJID=isnull(XLWBBJDMX_DYDJID,' ')) ");

            sql.Add("order by XLWBBJDMX_DRHH ");
            sql.ParamByName("pWBBJDID").Value = sWBBJDID;
            sql.ParamByName("pBJDID").Value = sXLBJDID;
            // These binding conditions mirror the branches above: each parameter is set only when
            // its placeholder was added to the query text.
            if (!XLBJDUtils.IsJGEJGB(sJGBID) && sJGCIDS.Equals(""))
                sql.ParamByName("pJGBID").Value = sJGBID;
            if (!sJGFID.Equals(""))
                sql.ParamByName("pJGFID").Value = sJGFID;
            DataSet dsNotJGB = dataBase.OpenDataSet(sql);

            // Only whether any unpriced row exists matters here. The order and columns of the
            // result are not used.
            if (dsNotJGB.Tables[0].Rows.Count > 0)
            {
                signGMXLXSCLQD = 1;
            }


            for (int i = 0; i < dsWBLBJDMX.Tables[0].Rows.Count; i++)
            {
                sHH = dsWBLBJDMX.Tables[0].Rows[i]["XLWBBJDMX_DRHH"].ToString().Trim();
                sXLWLCPID = dsWBLBJDMX.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                sXLXHID = dsWBLBJDMX.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                sXLGGID = dsWBLBJDMX.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                sDYDJID = dsWBLBJDMX.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim();

                // Rows without a BJCP value are skipped for the id checks. Each flag is sticky:
                // once any row sets it, later rows cannot clear it.
                if (!sXLWLCPID.Equals(""))
                {
                    if (!modelIdList.Contains(sXLXHID.ToUpper()) && !sXLXHID.Equals(""))
                    {
                        signXLXHID = 1;
                    }

                    // Spec ids match with either multiplication sign. For 3*2.5 the list is
                    // searched for 3×2.5 and for 3*2.5, so either spelling counts as known. Unlike
                    // model and voltage, the spec is not upper-cased.
                    if (!specIdList.Contains(sXLGGID.Replace('*', '×')) && !specIdList.Contains(sXLGGID.Replace('×', '*')) && !sXLGGID.Equals(""))
                    {
                        signXLGGID = 1;
                    }

                    if (!voltageIdList.Contains(sDYDJID.ToUpper()) && !sDYDJID.Equals(""))
                    {
                        signDYDJID = 1;
                    }
                }


                // The scan stops once all three flags are set, since later rows cannot change
                // them. The price flag was already settled by the query above.
                if (signXLXHID == 1 && signXLGGID == 1 && signDYDJID == 1)
                {
                    break;
                }
            }


            if (signXLXHID == 1 || signXLGGID == 1 || signDYDJID == 1 || signGMXLXSCLQD == 1)
            {
                // The flags are passed as "0" or "1" strings along with the price-list ids and
                // batch keys. CloseFlag and txtSFCXDR pass the client ids of page controls, while
                // SFCXDR carries ImportCheckField's current value.
                TPageParams pageParams = new TPageParams();

                pageParams.UrlPath = "../Components/N_XLXSBJ/DRASKInfo.aspx";
                pageParams.AddString("sign1", signXLXHID.ToString());
                pageParams.AddString("sign2", signXLGGID.ToString());
                pageParams.AddString("sign3", signDYDJID.ToString());
                pageParams.AddString("sign4", signGMXLXSCLQD.ToString());
                pageParams.AddString("sJGBID", sJGBID);
                pageParams.AddString("sJGFID", sJGFID);
                pageParams.AddString("sJGCIDS", sJGCIDS);
                pageParams.AddString("sWBBJDID", sWBBJDID);
                pageParams.AddString("sXLBJDID", sXLBJDID);
                pageParams.AddString("CloseFlag", txtCloseFlag.ClientID);
                pageParams.AddString("SFCXDR", ImportCheckField.Value);
                pageParams.AddString("txtSFCXDR", ImportCheckField.ClientID);

                // The dialog is tied to ImportButton's client id. In this branch the import
                // handler is not called here.
                this.OpenDialogClickBtn(pageParams, this.ImportButton.ClientID);
            }
            else
            {
                // With no flag set, no confirmation is needed. The close flag becomes Y and the
                // import handler is called directly with null sender and arguments.
                txtCloseFlag.Value = "Y";
                btnDRMX_Click(null, null);
            }

        }
    }
}
