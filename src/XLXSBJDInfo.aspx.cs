/*
 * Page code-behind for the quote form. It fills customer, contact, phone and TXY fields from the
 * DBERP database whenever the customer ID, customer name or contact text changes, and the quote
 * configuration decides whether the KH table or the KHXX/KHLXR tables are read. The hidden fields
 * PreviousCustomerId and PreviousCustomerName keep the last matched customer across postbacks, so
 * the TXY combo is only replaced when it still holds that earlier customer's value or when no
 * customer was chosen before. The pager handler first counts the filtered detail rows through
 * SetRecordCount and then copies the same filter inputs into entity.DetailItems before querying
 * and rebinding QuoteDetailGrid. Two MERGE helpers rewrite the XLXSBJDMX_XSSX display order around
 * a save.
 */
using System;
using System.Data;

using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Collections;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Error;
using BraraRia.N_MISPRO.Model;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Var;
using BraraRia.N_MODEL.Page;
using BraraRia.N_WORKFLOW.Bizlet;
using BraraRia.N_WORKFLOW.Constant;
using BraraRia.N_WORKFLOW.Handle;
using BraraRia.N_WORKFLOW.Model;
using BraraRia.N_WORKFLOW.Var;
using Newtonsoft.Json;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
	public partial class XLBJDInfo : BDOBillBase
    {
        #region 页面事件处理

        /// <summary>
        /// Looks up the typed customer ID in KH, skipping rows whose KH_TYBZ is 'Y', and copies
        /// name, contact and phone from the first row found; the TXY combo is changed only under
        /// the previous-customer rule below.
        /// </summary>
        protected void txtKHID_TextChanged(object sender, EventArgs e)
        { 
            TDatabase dbBJD = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbBJD);
            sql.Clear();
            // Ordering by KH_KHID makes Rows[0] the same row on every postback if the key ever
            // matches more than one row.
            sql.Add("select KH_MC,KH_LXR,KH_TEL,KH_TXY from KH where KH_KHID=:pKHID and isnull(KH_TYBZ,'N') <> 'Y' order by KH_KHID");
            sql.ParamByName("pKHID").Value = txtKHID.Text.Trim();
            var dsKH = dbBJD.OpenDataSet(sql);
            if (dsKH.Tables[0].Rows.Count > 0)
            {
                    // The name goes into CustomerCode, and the name handlers below later use that
                    // text as the KH_MC or KHXX_MC lookup key.
                    CustomerCode.Text = dsKH.Tables[0].Rows[0]["KH_MC"].ToString().Trim();
                    ContactNameBox.Text = dsKH.Tables[0].Rows[0]["KH_LXR"].ToString().Trim();
                    PhoneBox.Text = dsKH.Tables[0].Rows[0]["KH_TEL"].ToString().Trim();

                    //基础数据维护中， 客户->基础数据->图号的处理。20250313。
                    if ((ExistsTXYRecord(dbBJD, "select 1 from KH where KH_TXY = :pTXY and KH_KHID = :pKey "
                            , ReferrerCombo.SelectedValue.Trim(), PreviousCustomerId.Value.Trim())) || (PreviousCustomerId.Value.Trim().Equals("")))
                    {
                        // This runs when the combo's current value equals the previous customer's
                        // KH_TXY or when there was no previous customer; e.g. the previous
                        // customer had TXY "A" and the combo still shows "A", so the new
                        // customer's "B" replaces it, but had the user picked "C" the combo would
                        // stay at "C".
                        string txy = dsKH.Tables[0].Rows[0]["KH_TXY"].ToString().Trim();
                        // A blank KH_TXY on the new customer leaves the combo untouched rather
                        // than clearing it.
                        if (!txy.Equals(""))
                        {
                            SetTXYValue(txy);
                            // Calling the selection handler directly with null arguments runs the
                            // same follow-up work as if the user had picked the value in the
                            // combo.
                            cbxTXY_SelectedIndexChanged(null, null);
                        }
                    }

                // Updated only after a successful lookup, so an unknown ID keeps the last valid
                // customer for the next comparison.
                PreviousCustomerId.Value = txtKHID.Text.Trim();
            }
            else
            {
                // Only the name is cleared here; contact, phone and TXY keep whatever they held
                // before.
                CustomerCode.Text = "";
            }
        }
        
        /// <summary>
        /// Reacts to a changed customer name, and the quote configuration's CustomerSource picks
        /// the table family: "KH" fills contact, phone and TXY from KH, while "KHXX" takes TXY from
        /// KHXX_FZR and contact data from KHLXR.
        /// </summary>
        protected void txtKH_TextChanged(object sender, EventArgs e)
        {
            // Starting from an empty string means a null, empty or unrecognised CustomerSource
            // matches neither branch, and the handler then changes nothing.
            String sKHJSLY = "";
            //读取合同参数
            QuoteSettings xlbjpzR = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            if (!String.IsNullOrEmpty(xlbjpzR.CustomerSource)) sKHJSLY = xlbjpzR.CustomerSource;

            TDatabase dbBJD = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbBJD);
            DataSet dsKH;
            String txy;
            if (sKHJSLY.Equals("KH"))
            {
                sql.Clear();
                // Same lookup as the ID handler but keyed by the KH_MC name; any row found also
                // updates PreviousCustomerName, and a miss leaves every field as it was.
                sql.Add("select KH_LXR,KH_TEL,KH_TXY from KH where KH_MC=:pKHMC and isnull(KH_TYBZ,'N') <> 'Y' order by KH_KHID");
                sql.ParamByName("pKHMC").Value = CustomerCode.Text.Trim();
                dsKH = dbBJD.OpenDataSet(sql);
                if (dsKH.Tables[0].Rows.Count > 0)
                {
                    ContactNameBox.Text = dsKH.Tables[0].Rows[0]["KH_LXR"].ToString().Trim();
                    PhoneBox.Text = dsKH.Tables[0].Rows[0]["KH_TEL"].ToString().Trim();

                    //基础数据维护中， 客户->基础数据->图号的处理。20250313。
                    if ((ExistsTXYRecord(dbBJD, "select 1 from KH where KH_TXY = :pTXY and KH_MC = :pKey "
                            , ReferrerCombo.SelectedValue.Trim(), PreviousCustomerName.Value.Trim())) || (PreviousCustomerName.Value.Trim().Equals("")))
                    { 
                        // The previous-customer test here compares the combo against the KH_TXY of
                        // the customer stored in PreviousCustomerName, using the same rule as
                        // txtKHID_TextChanged.
                        txy = dsKH.Tables[0].Rows[0]["KH_TXY"].ToString().Trim();
                        if (!txy.Equals(""))
                        {
                            SetTXYValue(txy);
                            cbxTXY_SelectedIndexChanged(null, null);
                        }
                    }
                    // 客户变更记录2025-04-21，根据客户调入联系人
                    PreviousCustomerName.Value = CustomerCode.Text.Trim();
                }
            }
            else if (sKHJSLY.Equals("KHXX"))
            {
                // The "where 1=1" prefix lets every following condition begin with "and".
                sql.Clear();
                sql.Add(" select KHXX_FZRID,KHXX_FZRGH,KHXX_FZR,KHXX_CRMKHID from KHXX");
                sql.Add(" where 1=1 ");
                sql.Add("and KHXX_MC = :pKHMC ");
                sql.ParamByName("pKHMC").Value = CustomerCode.Text.Trim();
                dsKH = dbBJD.OpenDataSet(sql);
                // Exactly one KHXX row is required; no match or a duplicate name leaves all
                // fields, including PreviousCustomerName, unchanged.
                if (dsKH.Tables[0].Rows.Count == 1)
                {
                    // In this branch the TXY value is KHXX_FZR, and the existence check likewise
                    // compares the combo with the previous customer's KHXX_FZR.
                    txy = dsKH.Tables[0].Rows[0]["KHXX_FZR"].ToString().Trim();

                    //基础数据维护中， 客户->基础数据->图号的处理。20250313。
                    if ((ExistsTXYRecord(dbBJD, "select 1 from KHXX where KHXX_FZR = :pTXY and KHXX_MC = :pKey "
                            , ReferrerCombo.SelectedValue.Trim(), PreviousCustomerName.Value.Trim())) || (PreviousCustomerName.Value.Trim().Equals("")))
                    {
                        if (!txy.Equals(""))
                        {
                            SetTXYValue(txy);
                            cbxTXY_SelectedIndexChanged(null, null);
                        }
                    }
                    // The builder is reused, and the CRM key is read from the first result at the
                    // next parameter binding before dsKH is overwritten by the contact query, so
                    // that order must stay.
                    sql.Clear();
                    sql.Add(" SELECT KHLXR_LXRID,KHLXR_BB,KHLXR_XM,KHLXR_CW,KHLXR_YDDH FROM KHLXR ");
                    // Only contacts whose KHLXR_YZF is null or 'N' are listed.
                    sql.Add(" WHERE KHLXR_CRMKHID = :pCRMKHID and isnull(KHLXR_YZF,'N') = 'N' ");
                    sql.Add(" order by KHLXR_LXRID desc ");
                    sql.ParamByName("pCRMKHID").Value = dsKH.Tables[0].Rows[0]["KHXX_CRMKHID"].ToString().Trim();
                    dsKH = dbBJD.OpenDataSet(sql);
                    // Contact and phone are filled only when the customer has exactly one such
                    // contact; with several, the descending order has no effect and the old values
                    // remain.
                    if(dsKH.Tables[0].Rows.Count == 1)
                    {
                        if (!dsKH.Tables[0].Rows[0]["KHLXR_XM"].ToString().Trim().Equals(""))
                        {
                            ContactNameBox.Text = dsKH.Tables[0].Rows[0]["KHLXR_XM"].ToString().Trim();
                        }
                        else
                        {
                            // When KHLXR_XM is blank the KHLXR_CW value is shown as the contact
                            // instead.
                            ContactNameBox.Text = dsKH.Tables[0].Rows[0]["KHLXR_CW"].ToString().Trim();
                        }                    
                        PhoneBox.Text = dsKH.Tables[0].Rows[0]["KHLXR_YDDH"].ToString().Trim();
                    }
                    // 客户变更记录2025-04-21,根据客户资料中输入客户简称处理客户。
                    PreviousCustomerName.Value = CustomerCode.Text.Trim();
                }
            } 
        }

        /// <summary>
        /// When projects are linked by configuration, resolves the typed project name to its
        /// YXXM_XMID in the hidden txtXMID field.
        /// </summary>
        protected void txtXM_OnTextChanged(object sender, EventArgs e)
        {
            //读取合同参数
            QuoteSettings xlbjpzR = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            // With any other ProjectFileLinkMode value txtXMID is left exactly as it was.
            if (xlbjpzR.ProjectFileLinkMode == "Y")
            {
                TDatabase dbBJD = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder sql = new SqlBuilder(dbBJD);
                sql.Add("select YXXM_XMID,YXXM_MC from YXXM where YXXM_MC=:pMC order by YXXM_XMID");
                sql.ParamByName("pMC").Value = txtXM.Text.Trim();
                var dsXM = dbBJD.OpenDataSet(sql);
                // If several projects share the name, the lowest YXXM_XMID wins because of the
                // ordering.
                if (dsXM.Tables[0].Rows.Count > 0)
                {
                        txtXMID.Value = dsXM.Tables[0].Rows[0]["YXXM_XMID"].ToString().Trim();
                }
                else
                {
                    // Cleared on a miss so a stale ID from an earlier name is not kept with the
                    // new text.
                    txtXMID.Value = "";
                }
            }
        }
        
        /// <summary>
        /// Fills the phone for a contact typed by hand, only in "KHXX" mode and only when the
        /// customer name matches exactly one KHXX row.
        /// </summary>
        protected void txtKHLXR_OnTextChanged(object sender, EventArgs e)
        {
            String sKHJSLY = "";
            //读取合同参数
            QuoteSettings xlbjpzR = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            if (!String.IsNullOrEmpty(xlbjpzR.CustomerSource)) sKHJSLY = xlbjpzR.CustomerSource;

            TDatabase dbBJD = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbBJD);
            if (sKHJSLY.Equals("KHXX"))
            {
                sql.Clear();
                sql.Add(" select KHXX_FZRID,KHXX_FZRGH,KHXX_FZR,KHXX_CRMKHID from KHXX");
                sql.Add(" where 1=1 ");
                sql.Add("and KHXX_MC = :pKHMC ");
                sql.ParamByName("pKHMC").Value = CustomerCode.Text.Trim();
                var dsKH = dbBJD.OpenDataSet(sql);
                if (dsKH.Tables[0].Rows.Count == 1)
                {
                    sql.Clear();
                    sql.Add(" select KHLXR_YDDH  ");
                    sql.Add(" from KHLXR A ");
                    sql.Add(" left join KHXX on KHXX_CRMKHID=A.KHLXR_CRMKHID ");
                    sql.Add(" where  1=1 ");
                    sql.Add("   and KHXX_CRMKHID = :pCRMKHID ");
                    // The single pXM value is matched against either the contact name or KHLXR_CW.
                    sql.Add("   and (A.KHLXR_XM = :pXM  or KHLXR_CW = :pXM)");
                    // The subquery keeps, for each contact, only its highest KHLXR_BB among rows
                    // not marked 'Y'; e.g. versions 1, 2 and 3 with 3 marked 'Y' leave version 2
                    // as the one compared.
                    sql.Add("   and A.KHLXR_BB=(select max(KHLXR_BB) as BB  ");
                    sql.Add("              from KHLXR B ");
                    sql.Add("              where B.KHLXR_CRMKHID=A.KHLXR_CRMKHID and B.KHLXR_LXRID=A.KHLXR_LXRID ");
                    sql.Add("                 and isnull(B.KHLXR_YZF,'N')<>'Y') ");
                    sql.Add("order by isnull(A.KHLXR_YZF,'N'), A.KHLXR_LXRID ");
                    sql.ParamByName("pCRMKHID").Value = dsKH.Tables[0].Rows[0]["KHXX_CRMKHID"].ToString().Trim();
                    sql.ParamByName("pXM").Value = ContactNameBox.Text.Trim();
                    dsKH = dbBJD.OpenDataSet(sql);
                    // The phone changes only on a unique match; no match or two matching contacts
                    // keep the old phone.
                    if(dsKH.Tables[0].Rows.Count == 1)
                    {
                        PhoneBox.Text = dsKH.Tables[0].Rows[0]["KHLXR_YDDH"].ToString().Trim();
                    }
                    // Runs whenever the customer matched, even when the phone was not changed.
                    FormAreaUpdate();
                }
            }            
        }
        
        /// <summary>
        /// Reloads the form when any detail row of this quote was changed after the time shown in
        /// EntryTimeBox, and may then start the btnZDFX step.
        /// </summary>
        protected void btnRefreshWBBJD_Click(object sender, EventArgs e)
        {
            TDatabase dbBJD = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbBJD);
            sql.Clear();
            // TOP 1 is enough because only the existence of a newer row matters; with none, the
            // click does nothing.
            sql.Add(" select top  1 XLXSBJDMX_XH  from  XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_WHSJ > :pWHSJ  ");
            sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
            sql.ParamByName("pWHSJ").Value = CMISproConvert.StrToDateTime(EntryTimeBox.Text.Trim());
            var ds = dbBJD.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The reload runs before the flag check so the check sees the refreshed quote.
                btnOnlyRefresh_Click(null, null);
                //如果设置报价明细中各行增加修改时限制定标人确认标识，则对报价单的修改则设置标识
                var bjpzR = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
                // This configuration is read with ZDFXPZHelper.ZDFX_MDID, not the fixed ID used by
                // the customer handlers.
                if (bjpzR.AutoFieldDictionary == "Y")
                {
                    sql.Clear();
                    // A row comes back only while XLXSBJD_ZDQRRGH is null or blank, so
                    // btnZDFX_Click runs only when that field has not been filled yet.
                    sql.Add("select XLXSBJD_ZDQRRGH from XLXSBJD where XLXSBJD_BJDID = :pBJDID and isnull(XLXSBJD_ZDQRRGH,' ') = ' ' ");
                    sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                    var ds1 = dbBJD.OpenDataSet(sql);
                    if (ds1.Tables[0].Rows.Count > 0)
                    {
                        btnZDFX_Click(null, null);
                    }
                }
            }
        }
        
        protected void linkKHDH_Click(object sender, EventArgs e)
        {
            string sURL = GetKHDHURL();
            // The URL from GetKHDHURL is placed as-is inside a window.open call, which
            // AjaxRunScript sends to the browser under the key "linkKHDHOPen".
            string sScript = "window.open('" + sURL + "');";
            AjaxRunScript("linkKHDHOPen", sScript);
        }
        
        //pgBar的PageSizeChanges事件处理方法
        private void pgBar_PageSizeChanged(object sender, EventArgs e)
        {
            // The chosen page size is stored only when the session has a database ID.
            if (CurSession.DbId != "")//保存每页显示记录数
            {
                TGtPager.SavePageSize(TContextDatabases.GetDatabase("DBERP"), CurSession.UserId, UMID, "XLBJDInfo.aspx", pgBar);
            }
        }

        //pgBar的PageChanges事件处理方法
        private void pgBar_PageChanged(object sender, EventArgs e)
        {
            // Clamps the size first so both the count and the query use the capped value.
            if (pgBar.PageSize > pgBar.MaxPageSize) pgBar.PageSize = pgBar.MaxPageSize;
            // The pager's RecordCount is set from the same filter inputs before the page is
            // loaded.
            SetRecordCount(pgBar, txtBJDID.Text.Trim(), txtXSSXFilter.Value, txtXLXHIDFilter.Value,
                txtXLGGIDFilter.Value, txtXLBZIDFilter.Value, txtDYDJIDFilter.Value, txtXLYSIDFilter.Value
                , txtBJCPFilter.Value, txtJGBBJFilter.Value, MinPriceFilter.Value,
                txtCPMLFilter.Value, ParentCategoryFilter.Value, txtBZFilter.Value);
            // Page index and size must be on DetailItems before Query() runs.
            entity.DetailItems.curPageIndex = pgBar.CurrentPageIndex;
            entity.DetailItems.curPageSize = pgBar.PageSize;

            //赋值查询字段
            entity.DetailItems.sXSSXFilter = txtXSSXFilter.Value;
            entity.DetailItems.sXLXHIDFilter = txtXLXHIDFilter.Value;
            entity.DetailItems.sXLGGIDFilter = txtXLGGIDFilter.Value;
            entity.DetailItems.sXLBZIDFilter = txtXLBZIDFilter.Value;
            entity.DetailItems.sDYDJIDFilter = txtDYDJIDFilter.Value;
            entity.DetailItems.sXLYSIDFilter = txtXLYSIDFilter.Value;
            entity.DetailItems.sBJCPFilter = txtBJCPFilter.Value;
            entity.DetailItems.sCPMLFilter = txtCPMLFilter.Value;
            entity.DetailItems.sZHCPMLFilter = ParentCategoryFilter.Value;
            entity.DetailItems.sJGBBJFilter = txtJGBBJFilter.Value;
            entity.DetailItems.sZDXJJCLFilter = MinPriceFilter.Value;
            entity.DetailItems.sBZFilter = txtBZFilter.Value;
            // These two values come from page parameters rather than filter inputs and go only to
            // DetailItems, not to SetRecordCount.
            entity.DetailItems.sBZBJDIDFilter = PageParam.GetRTrimString("BZBJDID");
            entity.DetailItems.sCPCFXLBZ = PageParam.GetRTrimString("CPCFXLBZ");

            entity.DetailItems.BJDID = txtBJDID.Text.Trim();
            // The sales amount text is passed as a filter to DetailItems only.
            entity.DetailItems.sXSYZJEFilter = SalesAmountBox.Text.Trim();
            entity.DetailItems.Query();

            QuoteDetailGrid.DataSource = entity.DetailItems.Entites;
            // CheckedRows is emptied before binding so no row is marked as checked on the newly
            // shown page.
            QuoteDetailGrid.CheckedRows = "";
            QuoteDetailGrid.DataBind();
            // After a rebind the grid's save flag is reset to Normal.
            QuoteDetailGrid.SaveDataInfo.SaveDataFlag = DSaveDataFlag.Normal;
        }
        #endregion
        #region 内部私有函数

        /// <summary>
        /// Runs the given SQL, which must contain both :pTXY and :pKey, and returns true when at
        /// least one row matches; callers use it to test whether the previous customer's TXY equals
        /// the combo value.
        /// </summary>
        private bool ExistsTXYRecord(TDatabase db, string sSql, string sTXY, string sKey)
        {
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(sSql);
            sql.ParamByName("pTXY").Value = sTXY;
            sql.ParamByName("pKey").Value = sKey;
            return db.OpenDataSet(sql).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Builds a COUNT over XLXSBJDMX for one quote with each non-empty filter added as a
        /// condition, then writes the count to the pager's RecordCount.
        /// </summary>
        private void SetRecordCount(gtPager pgr, string sBJDID, string sXSSXFilter, string sXLXHIDFilter,
            string sXLGGIDFilter, string sXLBZIDFilter, string sDYDJIDFilter, string sXLYSIDFilter, string sBJCPFilter,
            string sJGBBJFilter, string sZDXJJCLFilter, string sCPMLFilter, string sZHCPMLFilter, string sBZFilter)
        {
            TDatabase dbBJD = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbBJD);
            sql.Add("select count(1) as JLS from XLXSBJDMX ");
            // This join is always present because the XLGG range filter refers to
            // XLXSBJXLGGTHB_XLGGIDCH.
            sql.Add("left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
            // XLBZ and XLYSB are joined only when their filters are set, since only those
            // conditions use their name columns.
            if (!sXLBZIDFilter.Equals("")) sql.Add("left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID ");
            if (!sXLYSIDFilter.Equals(""))  sql.Add("left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID ");
            sql.Add("where XLXSBJDMX_BJDID=:pBJDID ");
            sql.ParamByName("pBJDID").Value = sBJDID;
            if (!sXSSXFilter.Equals(""))
            {
                sql.Add("   and XLXSBJDMX_XSSX=:pXSSX");
                // The display order is compared as a number, not with LIKE.
                sql.ParamByName("pXSSX").Value = CMISproConvert.StrToFloat(sXSSXFilter, 0);
            }

            if (!sXLXHIDFilter.Equals(""))
            {
                // A leading or trailing % turns the filter into a LIKE pattern; e.g. "%AB" gives
                // L, "AB%" gives R and "%AB%" gives A, all using LIKE, while "AB" gives E and uses
                // '='.
                String target = "E";
                String begin = sXLXHIDFilter.Substring(0, 1);
                String end = sXLXHIDFilter.Substring(sXLXHIDFilter.Length - 1, 1);

                if (begin.Equals("%"))
                {
                    target = "L";
                    if (end.Equals("%")) target = "A";
                }
                else
                {
                    if (end.Equals("%")) target = "R";
                }
                // Only E versus the rest decides the SQL, so a % in the middle only, such as
                // "A%B", still counts as E and is compared with '='.
                if (target.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_XLXHID=:pXLXHID");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_XLXHID like :pXLXHID");
                }
                sql.ParamByName("pXLXHID").Value = sXLXHIDFilter;
            }
            if (!sXLGGIDFilter.Equals(""))
            {
                // A hyphen switches to a numeric range on XLDTJMZHB_DTJM1; e.g. "50-120" gives a
                // lower bound of 50 and an upper bound of 120.
                if (sXLGGIDFilter.Split('-').Length > 1)
                {
                    String a = sXLGGIDFilter.Split('-')[0];
                    String b = sXLGGIDFilter.Split('-')[1];
                    double iStartNum = CMISproConvert.StrToFloat(a, 0); //区段起始编号
                    double iEndNum = CMISproConvert.StrToFloat(b, 0); //区段截止编号
                    sql.Add(" and exists(select 1 from XLGGB\r\n                                            left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID \r\n                                            where XLGGB_XLGGID=XLXSBJXLGGTHB_XLGGIDCH \r\n                                            and XLDTJMZHB_DTJM1>=:pStartNum  ");//区段起始编号和区段截止编号
                    // An end value that converts to 0, as in "50-" or "50-0", adds no upper bound,
                    // so only the lower bound applies.
                    if (iEndNum != 0)
                    {
                        sql.Add(" and  XLDTJMZHB_DTJM1<=:pEndNum ");
                        sql.ParamByName("pEndNum").Value = iEndNum;
                    }
                    sql.Add(")");
                    // The start parameter is bound after the closing parenthesis is added, which
                    // works because binding is done by name.
                    sql.ParamByName("pStartNum").Value = iStartNum;
                }
                else
                {
                    String target = "E";
                    String begin = sXLGGIDFilter.Substring(0, 1);
                    String end = sXLGGIDFilter.Substring(sXLGGIDFilter.Length - 1, 1);

                    if (begin.Equals("%"))
                    {
                        target = "L";
                        if (end.Equals("%")) target = "A";
                    }
                    else
                    {
                        if (end.Equals("%")) target = "R";
                    }
                    if (target.Equals("E"))
                    {
                        sql.Add("   and XLXSBJDMX_XLGGID=:pXLGGID");
                    }
                    else
                    {
                        sql.Add("   and XLXSBJDMX_XLGGID like :pXLGGID");
                    }
                    sql.ParamByName("pXLGGID").Value = sXLGGIDFilter;
                }
            }

            if (!sXLBZIDFilter.Equals(""))
            {
                String target = "E";
                String begin = sXLBZIDFilter.Substring(0, 1);
                String end = sXLBZIDFilter.Substring(sXLBZIDFilter.Length - 1, 1);

                if (begin.Equals("%"))
                {
                    target = "L";
                    if (end.Equals("%")) target = "A";
                }
                else
                {
                    if (end.Equals("%")) target = "R";
                }
                if (target.Equals("E"))
                {
                    // The text may match either the stored XLBZ ID or the XLBZ type name.
                    sql.Add("   and ( XLXSBJDMX_XLBZID=:pXLBZ or XLBZ_XLBZLXMC=:pXLBZ )");
                }
                else
                {
                    sql.Add("   and ( XLXSBJDMX_XLBZID like :pXLBZ or XLBZ_XLBZLXMC like :pXLBZ )");
                }
                sql.ParamByName("pXLBZ").Value = sXLBZIDFilter;
            }
            if (!sDYDJIDFilter.Equals(""))
            {
                String target = "E";
                String begin = sDYDJIDFilter.Substring(0, 1);
                String end = sDYDJIDFilter.Substring(sDYDJIDFilter.Length - 1, 1);

                if (begin.Equals("%"))
                {
                    target = "L";
                    if (end.Equals("%")) target = "A";
                }
                else
                {
                    if (end.Equals("%")) target = "R";
                }
                if (target.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_DYDJID=:pDYDJID");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_DYDJID like :pDYDJID");
                }
                sql.ParamByName("pDYDJID").Value = sDYDJIDFilter;
            }

            if (!sXLYSIDFilter.Equals(""))
            {
                String target = "E";
                String begin = sXLYSIDFilter.Substring(0, 1);
                String end = sXLYSIDFilter.Substring(sXLYSIDFilter.Length - 1, 1);

                if (begin.Equals("%"))
                {
                    target = "L";
                    if (end.Equals("%")) target = "A";
                }
                else
                {
                    if (end.Equals("%")) target = "R";
                }
                if (target.Equals("E"))
                {
                    // The text may match either the stored XLYS ID or the name in XLYSB.
                    sql.Add("   and ( XLXSBJDMX_XLYSID=:pXLYS or XLYSB_XLYSMC=:pXLYS )");
                }
                else
                {
                    sql.Add("   and ( XLXSBJDMX_XLYSID like :pXLYS or XLYSB_XLYSMC like :pXLYS )");
                }
                sql.ParamByName("pXLYS").Value = sXLYSIDFilter;
            }

            if (!sBJCPFilter.Equals(""))
            {
                String target = "E";
                String begin = sBJCPFilter.Substring(0, 1);
                String end = sBJCPFilter.Substring(sBJCPFilter.Length - 1, 1);

                if (begin.Equals("%"))
                {
                    target = "L";
                    if (end.Equals("%")) target = "A";
                }
                else
                {
                    if (end.Equals("%")) target = "R";
                }
                if (target.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_BJCP=:pBJCP");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_BJCP like :pBJCP");
                }
                sql.ParamByName("pBJCP").Value = sBJCPFilter;
            }
            if (!sJGBBJFilter.Equals(""))
            {
                // The price filter is always an exact numeric match, with no wildcard handling.
                sql.Add("   and XLXSBJDMX_JGBBJ=:pJGBBJ");
                sql.ParamByName("pJGBBJ").Value = CMISproConvert.StrToFloat(sJGBBJFilter);
            }
            if (!sZDXJJCLFilter.Equals(""))
            {
                // Comparison signs are stripped to read the number, e.g. ">=5" gives "5", and the
                // operator is then chosen from the original text.
                String spwvalue = sZDXJJCLFilter.Replace(">=", "").Replace(">", "").Replace("<=", "").Replace("<", "").Replace("=", "");
                double slvaule = CMISproConvert.StrToFloat(spwvalue, -999);
                if (slvaule == -999)
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = slvaule;
                }
                else if (sZDXJJCLFilter.StartsWith((">=")))
                {
                    // ">=" is tested before ">" and "<=" before "<" because StartsWith(">") is
                    // also true for ">="; e.g. ">=5" gives XLXSBJDMX_ZDXJJCL>=5.
                    sql.Add("   and XLXSBJDMX_ZDXJJCL>=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = slvaule;
                }
                else if (sZDXJJCLFilter.StartsWith((">")))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL>:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = slvaule;
                }
                else if (sZDXJJCLFilter.StartsWith(("<=")))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL<=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = slvaule;
                }
                else if (sZDXJJCLFilter.StartsWith(("<")))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL<:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = slvaule;
                }
                else if (sZDXJJCLFilter.StartsWith(("=")))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = slvaule;
                }
                else
                {
                    // With no leading operator, e.g. "5", the filter is an exact match.
                    sql.Add("   and XLXSBJDMX_ZDXJJCL=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = slvaule;
                }
            }

            if (!sCPMLFilter.Equals(""))
            {
                // The text "空" is a special value that selects rows whose category name is null or
                // blank.
                if (sCPMLFilter.Equals("空"))
                {
                    sql.Add(" and isnull(XLXSBJDMX_CPMLMC,' ')=' ' ");
                }
                else
                {
                    String target = "E";
                    String begin = sCPMLFilter.Substring(0, 1);
                    String end = sCPMLFilter.Substring(sCPMLFilter.Length - 1, 1);

                    if (begin.Equals("%"))
                    {
                        target = "L";
                        if (end.Equals("%")) target = "A";
                    }
                    else
                    {
                        if (end.Equals("%")) target = "R";
                    }
                    if (target.Equals("E"))
                    {
                        sql.Add("   and XLXSBJDMX_CPMLMC=:pCPMLMC");
                    }
                    else
                    {
                        sql.Add("   and XLXSBJDMX_CPMLMC like :pCPMLMC");
                    }
                    sql.ParamByName("pCPMLMC").Value = sCPMLFilter;
                }
            }
            if (!sZHCPMLFilter.Equals(""))
            {
                // The same "空" value selects rows with a null or blank XLXSBJDMX_ZHCPMLMC.
                if (sZHCPMLFilter.Equals("空"))
                {
                    sql.Add(" and isnull(XLXSBJDMX_ZHCPMLMC,' ')=' ' ");
                }
                else
                {
                    String target = "E";
                    String begin = sZHCPMLFilter.Substring(0, 1);
                    String end = sZHCPMLFilter.Substring(sZHCPMLFilter.Length - 1, 1);

                    if (begin.Equals("%"))
                    {
                        target = "L";
                        if (end.Equals("%")) target = "A";
                    }
                    else
                    {
                        if (end.Equals("%")) target = "R";
                    }
                    if (target.Equals("E"))
                    {
                        sql.Add("   and XLXSBJDMX_ZHCPMLMC=:pZHCPMLMC");
                    }
                    else
                    {
                        sql.Add("   and XLXSBJDMX_ZHCPMLMC like :pZHCPMLMC");
                    }
                    sql.ParamByName("pZHCPMLMC").Value = sZHCPMLFilter;
                }
            }

            if (!sBZFilter.Equals(""))
            {
                String target = "E";
                String begin = sBZFilter.Substring(0, 1);
                String end = sBZFilter.Substring(sBZFilter.Length - 1, 1);

                if (begin.Equals("%"))
                {
                    target = "L";
                    if (end.Equals("%")) target = "A";
                }
                else
                {
                    if (end.Equals("%")) target = "R";
                }
                if (target.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_BZ=:pBZ");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_BZ like :pBZ");
                }
                sql.ParamByName("pBZ").Value = sBZFilter;
            }
            DataSet DataSet = dbBJD.OpenDataSet(sql);
            // COUNT always returns one row, so Rows[0] is present even when no detail matches.
            pgr.RecordCount = CMISproConvert.StrToInt(DataSet.Tables[0].Rows[0]["JLS"].ToString());
        }

        /// <summary>
        /// Multiplies XLXSBJDMX_XSSX by 10000 for every detail row of the quote from the first row
        /// of the current page onward, in XSSX then XH order, which moves those rows far above the
        /// rows of earlier pages.
        /// </summary>
        private void SetXssxBeforeSave(string sBJDID, int curPageIndex, int curPageSize)
        {
            //begin 重新设置数据的显示顺序
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" merge into XLXSBJDMX tag ");
            sql.Add(" using ");
            sql.Add(" ( ");
            sql.Add(" select ROW_NUMBER()over(order by XLXSBJDMX_XSSX,XLXSBJDMX_XH) as RNum,XLXSBJDMX_XH as BJDXH,XLXSBJDMX_BJDID as BJDID ");
            sql.Add(" from XLXSBJDMX ");
            sql.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
            sql.Add(" ) sor ");
            sql.Add(" on (tag.XLXSBJDMX_BJDID = sor.BJDID ");
            sql.Add(" and tag.XLXSBJDMX_XH = sor.BJDXH ");
            sql.Add(" and tag.XLXSBJDMX_BJDID = :pBJDID ");
            sql.Add(" and sor.RNum>= :pStartRow ) ");
            // E.g. a row with order 3 becomes 30000, and a row with order 4 becomes 40000.
            sql.Add(" when matched then update set tag.XLXSBJDMX_XSSX = tag.XLXSBJDMX_XSSX*10000 ");
            sql.ParamByName("pBJDID").Value = sBJDID;
            // For page index 2 and size 20 the start row is 41, so ranks 1 to 40 keep their
            // values; index 0 starts at row 1 and scales all rows.
            sql.ParamByName("pStartRow").Value = curPageSize * curPageIndex + 1;
            db.ExecSQL(sql);
            //end 重新设置数据的显示顺序
        }

        /// <summary>
        /// Renumbers XLXSBJDMX_XSSX as 1, 2, 3 and so on for the quote, keeping the current XSSX
        /// then XH order, and returns the result of ExecSQL.
        /// </summary>
        private int SetXssxAfterSave(string sBJDID)
        {
            //begin 重新设置数据的显示顺序
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" merge into XLXSBJDMX tag ");
            sql.Add(" using ");
            sql.Add(" ( ");
            sql.Add(" select ROW_NUMBER()over(order by XLXSBJDMX_XSSX,XLXSBJDMX_XH) as RNum,XLXSBJDMX_XH as BJDXH,XLXSBJDMX_BJDID as BJDID ");
            sql.Add(" from XLXSBJDMX ");
            sql.Add(" where XLXSBJDMX_BJDID = :pBJDID ");
            sql.Add(" ) sor ");
            sql.Add(" on (tag.XLXSBJDMX_BJDID = sor.BJDID ");
            sql.Add(" and tag.XLXSBJDMX_XH = sor.BJDXH ");
            sql.Add(" and tag.XLXSBJDMX_BJDID = :pBJDID )");
            // E.g. orders 1, 2, 30000 and 40000 become 1, 2, 3 and 4, which closes the gaps left
            // by SetXssxBeforeSave.
            sql.Add(" when matched then update set tag.XLXSBJDMX_XSSX = sor.RNum ");
            sql.ParamByName("pBJDID").Value = sBJDID;
            return db.ExecSQL(sql);
            //end 重新设置数据的显示顺序
        }

        #endregion

        /// <summary>
        /// 复制明细
        /// </summary>
        protected void btnCopyEx_Click(object sender, EventArgs e)
        {
            // Binding a null source empties the grid, and its toolbar is disabled while copying is
            // pending.
            QuoteDetailGrid.DataSource = null;
            QuoteDetailGrid.DataBind();
            QuoteDetailGrid.EnabledToolBar = false;
            // The hidden CanCopyMX field carries the "Y" copy flag to later postbacks.
            CanCopyMX.Value = "Y";
        }
    }
}
