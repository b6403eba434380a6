/*
 * Fills the quote page's drop-down lists from the DBERP database and sets the labels and hidden
 * fields that depend on them. In BILLDOIN state most lists are reloaded with only the row for
 * their current selection, so a saved value still shows its text; in other states full lists are
 * loaded, filtered by customer, quote category and configuration options. The add states also pick
 * default selections. The lists are chained, so their load order matters: the category drives bill
 * types, payment terms, sales areas and factors, the province drives the cities and the city
 * drives the counties, and the sales manager drives the referrers. After either branch, the
 * category's factor settings fill hidden boxes and rebuild columns unless BBYS is posted, labels
 * follow whichever customer/unit combo is visible, and the base implementation runs last.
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
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL;
using BraraRia.N_WORKFLOW;
namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
    {
        /// <summary>
        /// Override that does all its own loading first and calls base.SetComboxItems only at the
        /// very end, so the base logic sees the finished item lists and visibility flags.
        /// </summary>
        override protected void SetComboxItems()
        {
            TDatabase database;
            SqlBuilder sql;
            string lCLHQMC;
            DataSet ds;
            int i;
            string txy, zjm, sj;
            Dictionary<string, Double> dicBJCLHQ;
            string cplbDefaultBJCL;
            // Category settings for the selected category; its price-book, path and quality-rule
            // fields are read in the factor section near the end.
            PricingCategoryInfo bjflxx;
            // Column list produced from the category and the three Y/N flags; it is passed to
            // ApplyQuoteCategoryLayout.
            string lHidJSLMList;
            // Factor strings for the category, looked up by fixed keys such as "BJDYZ" and "PFYZ".
            Dictionary<string, string> dicBJDYZ;
            // Bill-view branch: each lookup below is narrowed to the key already selected, with
            // single quotes doubled before the value is formatted into the SQL text.
            if (ControlState == TControlState.BILLDOIN)
            {
                // When SFPJ_TYBZ is 'Y', the display name gets a bracketed suffix appended to the
                // trimmed name, so a saved bill type still shows its name along with that mark.
                TComboBox.SetComboBox("DBERP", BillTypeComboBox,
                                String.Format("select SFPJ_PJLX,case isnull(SFPJ_TYBZ,' ') when 'Y' then rtrim(SFPJ_PJMC)||'(停用)' else SFPJ_PJMC end as Name from SFPJ where SFPJ_PJLX='{0}'",
                                BillTypeComboBox.SelectedValue.Trim().Replace("'", "''")), true);
                TComboBox.SetComboBox("DBERP", CategoryCombo, String.Format("select XLXSBJFL_BJFLID,case isnull(XLXSBJFL_TYBZ,' ') when 'Y' then rtrim(XLXSBJFL_BJFLMC)||'(停用)' else XLXSBJFL_BJFLMC end as Name from XLXSBJFL where XLXSBJFL_BJFLID = '{0}' order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID", CategoryCombo.SelectedValue.Trim().Replace("'", "''")), false);
                // An empty payment-term selection is sent as a single space rather than an empty
                // literal, so the query compares against ' ' in that case.
                TComboBox.SetComboBox("DBERP", PaymentTermCombo,
                                           String.Format(" SELECT XLXSBJDYZZ8_FKQXNR as ID,XLXSBJDYZZ8_FKQXNR as NAME FROM XLXSBJDYZZ8 where XLXSBJDYZZ8_FKQXNR='{0}' ",
                                            PaymentTermCombo.SelectedValue.Trim().Equals("") ? " " : PaymentTermCombo.SelectedValue.Trim().Replace("'", "''")), true);
                TComboBox.SetComboBox("DBERP", BudgetNodeCombo,
                                            String.Format(" select YSJD_YSJDID,rtrim(YSJD_ZJM) || '|'|| rtrim(YSJD_YSJDMC) from YSJD WHERE YSJD_YSJDID='{0}' ",
                                            BudgetNodeCombo.SelectedValue.Trim().Replace("'", "''")), true);
                TComboBox.SetComboBox("DBERP", SupplierCombo,
                                           String.Format(" select YSDW_GYSID,GYS_MC from YSDW left join GYS on GYS_GYSID = YSDW_GYSID WHERE YSDW_GYSID='{0}' ",
                                            SupplierCombo.SelectedValue.Trim().Replace("'", "''")), true);
                // The province is looked up by its own id; id '86' is excluded here, and the
                // full-mode list below uses '86' as the parent of all provinces.
                TComboBox.SetComboBox("DBERP", cbxKHSZDPRO,
                                            String.Format("select XZQH_XZQHID,XZQH_PROVINCE from XZQH where XZQH_XZQHID = '{0}' and XZQH_XZQHID <> '86' ORDER BY XZQH_XZQHID ",
                                            cbxKHSZDPRO.SelectedValue.Trim().Replace("'", "''")), true);
                // The province's value is used as the parent id here, so this loads every city of
                // the selected province rather than only the selected city.
                TComboBox.SetComboBox("DBERP", cbxKHSZDCITY,
                                            String.Format("select XZQH_XZQHID,XZQH_CITY from XZQH where XZQH_FID = '{0}' and XZQH_XZQHID <> '86'  ORDER BY XZQH_XZQHID ",
                                            cbxKHSZDPRO.SelectedValue.Trim().Replace("'", "''")), true);
                // Only the selected county is kept, looked up by its own id.
                TComboBox.SetComboBox("DBERP", cbxKHSZDCOUNTY,
                                            String.Format("select XZQH_XZQHID,XZQH_COUNTY from XZQH where XZQH_XZQHID = '{0}' and XZQH_XZQHID <> '86'  ORDER BY XZQH_XZQHID ",
                                            cbxKHSZDCOUNTY.SelectedValue.Trim().Replace("'", "''")), true);
                database = TContextDatabases.GetDatabase("DBERP");
                sql = new SqlBuilder(database);
                // Suffix added to the text of non-JGE price-table items in this branch; it stays
                // empty unless txtCLHQJGBID holds one of the two fixed marker ids.
                lCLHQMC = "";
                if (txtCLHQJGBID.Value.Trim().Equals("ZZZZZZZZ"))
                {
                    lCLHQMC = ",ZZZZZZZZ|基础材料行情";
                }
                else if (txtCLHQJGBID.Value.Trim().Equals("YYYYYYYY"))
                {
                    lCLHQMC = ",YYYYYYYY|报价单材料行情";
                }
                sql.Clear();
                // Only price tables of detail type JGB or JGE are read, and only the one matching
                // the selected id, bound as a parameter.
                sql.Add("select XLXSJGB_JGBID,XLXSJGB_YXQS,XLXSJGB_YXQZ,XLXSJGB_JGBMC from XLXSJGB where XLXSJGB_MXBH in ('JGB','JGE') and XLXSJGB_JGBID=:pJGBID ");
                // When option BJU016 is set, tables whose catalog id is blank still pass, and the
                // others must satisfy the condition GetWhereEqual builds from the option value.
                if (!GetOption(100860018, "BJU016").Equals(""))
                {
                    sql.Add(" and (isnull(XLXSJGB_CPMLID,' ')=' ' or " + CMISproDataBase.GetWhereEqual("XLXSJGB_CPMLID", GetOption(100860018, "BJU016")) + ") ");
                }
                // Newest start date first; a null end date sorts as the latest possible end, so
                // open-ended tables come before dated ones with the same start.
                sql.Add(" order by XLXSJGB_YXQS desc,ISNULL(XLXSJGB_YXQZ,'9999-12-31') desc, XLXSJGB_JGBID ");
                sql.ParamByName("pJGBID").Value = InstitutionCombo.SelectedValue.Trim();
                ds = database.OpenDataSet(sql);
                // The combo is cleared before refilling, so if the selected id no longer matches
                // any row the list ends up empty.
                InstitutionCombo.ClearItems();
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string lJGBID = ds.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim();
                    string yxqs = ds.Tables[0].Rows[i]["XLXSJGB_YXQS"].ToString().Trim();
                    string yxqz = ds.Tables[0].Rows[i]["XLXSJGB_YXQZ"].ToString().Trim();
                    string jgbmc = ds.Tables[0].Rows[i]["XLXSJGB_JGBMC"].ToString().Trim();

                    // Blank validity dates display as "--", so a table with no dates shows
                    // "<id>|--至--" followed by the suffix.
                    if (yxqs.Equals(""))
                        yxqs = "--";
                    else
                        yxqs = CMISproConvert.ConvertDate(yxqs);
                    if (yxqz.Equals(""))
                        yxqz = "--";
                    else
                        yxqz = CMISproConvert.ConvertDate(yxqz);
                    // JGE-type tables show only "id|name". Other tables show "id|start至end", then
                    // "|name" when a name exists, then the suffix.
                    if (XLBJDUtils.IsJGEJGB(lJGBID))
                    {
                        InstitutionCombo.Items.Add(new ListItem(lJGBID + "|" + jgbmc, lJGBID));
                    }
                    else
                    {
                        if (jgbmc.Equals(""))
                            InstitutionCombo.Items.Add(new ListItem(lJGBID + "|" + yxqs + "至" + yxqz + lCLHQMC, lJGBID));
                        else
                            InstitutionCombo.Items.Add(new ListItem(lJGBID + "|" + yxqs + "至" + yxqz + "|" + jgbmc + lCLHQMC, lJGBID));
                    }
                }
                // The sales manager combo keeps a blank entry plus the selected person, if that
                // person is found in XSY.
                sql.Clear();
                sql.Add("select XSY_TXY,XSY_ZJM from XSY where XSY_TXY=:pTXY");
                sql.ParamByName("pTXY").Value = SalesManagerCombo.SelectedValue.Trim();
                ds = database.OpenDataSet(sql);
                SalesManagerCombo.ClearItems();
                SalesManagerCombo.Items.Add(new ListItem("", ""));
                if (ds.Tables[0].Rows.Count > 0)
                {
                    txy = ds.Tables[0].Rows[0][0].ToString().Trim();
                    zjm = ds.Tables[0].Rows[0][1].ToString().Trim();
                    // When XSY_ZJM is blank, the code is derived from XSY_TXY with ConvertZJM, so
                    // the label reads "code|person" either way.
                    if (zjm.Equals(""))
                        zjm = CMISproConvert.ConvertZJM(txy).Trim();
                    SalesManagerCombo.Items.Add(new ListItem(zjm + "|" + txy, txy));
                }

                // The referrer is built like the sales manager, with XSY_SJ appended as a third
                // part of the text ("code|person|sj"); the value stays XSY_TXY.
                sql.Clear();
                sql.Add("select XSY_TXY,XSY_ZJM,XSY_SJ from XSY where XSY_TXY=:pTXY");
                sql.ParamByName("pTXY").Value = ReferrerCombo.SelectedValue.Trim();
                ds = database.OpenDataSet(sql);
                ReferrerCombo.ClearItems();
                ReferrerCombo.Items.Add(new ListItem("", ""));
                if (ds.Tables[0].Rows.Count > 0)
                {
                    txy = ds.Tables[0].Rows[0][0].ToString().Trim();
                    zjm = ds.Tables[0].Rows[0][1].ToString().Trim();
                    sj = ds.Tables[0].Rows[0][2].ToString().Trim();
                    if (zjm.Equals(""))
                        zjm = CMISproConvert.ConvertZJM(txy).Trim();
                    ReferrerCombo.Items.Add(new ListItem(zjm + "|" + txy + "|" + sj, txy));
                }

                TComboBox.SetComboBox("DBERP", SalesAreaCombo, String.Format("select XSQY_XSQYID,XSQY_XSQYMC from XSQY where XSQY_XSQYID='{0}' order by XSQY_XSQYID", SalesAreaCombo.SelectedValue.Trim().Replace("'", "''")), true);
                TComboBox.SetComboBox("DBERP", cbxKHID, String.Format("select KH_KHID,KH_MC from KH where KH_KHID='{0}' order by KH_KHID", cbxKHID.SelectedValue.Trim().Replace("'", "''")), false);
                TComboBox.SetComboBox("DBERP", SalesUnitComboBox, String.Format("select GS_SYDWID,GS_GSMC from GS where GS_SYDWID='{0}' order by GS_SYDWID", SalesUnitComboBox.SelectedValue.Trim().Replace("'", "''")), false);
                TComboBox.SetComboBox("DBERP", SalesDeptCombo, String.Format(" SELECT BM_BMID,BM_MC FROM BM where BM_BMID='{0}' order by BM_BMID", SalesDeptCombo.SelectedValue.Trim().Replace("'", "''")), true);

                // The customer combo is shown only when a customer is selected and XSCBXKHID()
                // returns true; in every other case the sales-unit combo is shown instead. The
                // label texts at the end of the method follow this choice.
                if (!cbxKHID.SelectedValue.Trim().Equals(""))
                {
                    if (XSCBXKHID())
                    {
                        cbxKHID.Visible = true;
                        SalesUnitComboBox.Visible = false;
                    }
                    else
                    {
                        cbxKHID.Visible = false;
                        SalesUnitComboBox.Visible = true;
                    }
                }
                else
                {
                    cbxKHID.Visible = false;
                    SalesUnitComboBox.Visible = true;
                }
            }
            else
            {
                // Editable branch: lists are loaded in full. The add states first try to preset
                // the customer from the current user's JXSXX record.
                database = TContextDatabases.GetDatabase("DBERP");
                sql = new SqlBuilder(database);
                ds = null;

                if (ControlState == TControlState.ADD || ControlState == TControlState.BILLADD)
                {
                    sql.Clear();
                    // JXSXX rows are matched on the logged-in user id; when there are several, the
                    // first by KHID order supplies the customer.
                    sql.Add("select JXSXX_KHID,JXSXX_XSQYID from JXSXX where JXSXX_GH=:pGH order by JXSXX_KHID");
                    sql.ParamByName("pGH").Value = CurSession.UserId;
                    ds = database.OpenDataSet(sql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // In customer mode the sales unit is cleared, and the customer combo holds
                        // only the user's customer, which is then selected.
                        if (XSCBXKHID())
                        {
                            cbxKHID.Visible = true;
                            SalesUnitComboBox.Visible = false;
                            SalesUnitComboBox.SelectedValue = "";
                            TComboBox.SetComboBox("DBERP", cbxKHID, String.Format("select KH_KHID,KH_MC from KH where KH_KHID='{0}' order by KH_KHID", ds.Tables[0].Rows[0]["JXSXX_KHID"].ToString().Trim().Replace("'", "''")), false);
                            cbxKHID.SelectedValue = ds.Tables[0].Rows[0]["JXSXX_KHID"].ToString().Trim();
                        }
                        else
                        {
                            cbxKHID.Visible = false;
                            SalesUnitComboBox.Visible = true;
                            cbxKHID.SelectedValue = "";
                            // In sales-unit mode, all units are loaded. If nothing is selected and
                            // the list is not empty, the user's unit from GetSWDWID is preferred,
                            // and the first entry is used when that returns "".
                            TComboBox.SetComboBox("DBERP", SalesUnitComboBox, "select GS_SYDWID,GS_GSMC from GS where 1=1 order by GS_SYDWID", false);
                            if (SalesUnitComboBox.SelectedValue.Trim().Equals("") && SalesUnitComboBox.ItemsCount > 0)
                            {
                                string lSYDWID = GetSWDWID(CurSession.UserId);
                                if (!lSYDWID.Equals(""))
                                    SalesUnitComboBox.SelectedValue = lSYDWID;
                                else
                                    SalesUnitComboBox.SelectedIndex = 0;
                            }
                        }

                        // Categories linked to the selected customer through XLXSBJFLKH, in
                        // display order. In sales-unit mode the customer value was just cleared,
                        // so this query runs with an empty key.
                        sql.Clear();
                        sql.Add("select XLXSBJFLKH_BJFLID,XLXSBJFL_BJFLMC ");
                        sql.Add("from XLXSBJFLKH ");
                        sql.Add("left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJFLKH_BJFLID ");
                        sql.Add("where XLXSBJFLKH_KHID=:pKHID ");
                        sql.Add("order by XLXSBJFL_XSXH,XLXSBJFLKH_BJFLID");
                        sql.ParamByName("pKHID").Value = cbxKHID.SelectedValue.Trim();
                        DataSet ds0 = database.OpenDataSet(sql);
                        if (ds0.Tables[0].Rows.Count > 0)
                        {
                            // Option BJU012 acts as a comma-separated whitelist of category ids.
                            // Wrapping both sides in commas makes the match exact: with option
                            // "A,B" the string becomes ",A,B,", so id "A" matches ",A," but id
                            // "AB" does not.
                            string strBJU012 = GetOption(100860000, "BJU012");
                            CategoryCombo.ClearItems();
                            for (i = 0; i < ds0.Tables[0].Rows.Count; i++)
                            {
                                if (!strBJU012.Equals(""))
                                {
                                    strBJU012 = "," + strBJU012 + ",";
                                    if (strBJU012.Contains("," + ds0.Tables[0].Rows[i]["XLXSBJFLKH_BJFLID"].ToString().Trim() + ","))
                                    {
                                        CategoryCombo.Items.Add(new ListItem(ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLMC"].ToString().Trim(), ds0.Tables[0].Rows[i]["XLXSBJFLKH_BJFLID"].ToString().Trim()));
                                    }
                                }
                                else
                                    CategoryCombo.Items.Add(new ListItem(ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLMC"].ToString().Trim(), ds0.Tables[0].Rows[i]["XLXSBJFLKH_BJFLID"].ToString().Trim()));
                            }
                        }
                        else
                        {
                            // When the customer has no linked categories, the list falls back to
                            // enabled categories that are linked to no customer at all, optionally
                            // narrowed by BJU012.
                            sql.Clear();
                            sql.Add("select XLXSBJFL_BJFLID,XLXSBJFL_BJFLMC from XLXSBJFL where isnull(XLXSBJFL_TYBZ,' ')<>'Y'");
                            sql.Add(" and not exists(select 1 from XLXSBJFLKH where XLXSBJFLKH_BJFLID=XLXSBJFL_BJFLID) ");
                            if (!GetOption(100860000, "BJU012").Equals(""))
                            {
                                sql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJFL_BJFLID", GetOption(100860000, "BJU012")));
                            }
                            sql.Add(" order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID");
                            ds0 = null;
                            ds0 = database.OpenDataSet(sql);
                            CategoryCombo.ClearItems();
                            for (i = 0; i < ds0.Tables[0].Rows.Count; i++)
                            {
                                CategoryCombo.Items.Add(new ListItem(ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLMC"].ToString().Trim(), ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLID"].ToString().Trim()));
                            }
                        }
                    }
                    else
                    {
                        // No JXSXX row for the user means sales-unit mode, with the same
                        // default-unit rule as above. Categories are then the enabled ones not
                        // linked to any customer.
                        cbxKHID.Visible = false;
                        SalesUnitComboBox.Visible = true;
                        cbxKHID.SelectedValue = "";
                        TComboBox.SetComboBox("DBERP", SalesUnitComboBox, "select GS_SYDWID,GS_GSMC from GS where 1=1 order by GS_SYDWID", false);
                        if (SalesUnitComboBox.SelectedValue.Trim().Equals("") && SalesUnitComboBox.ItemsCount > 0)
                        {
                            string lSYDWID = GetSWDWID(CurSession.UserId);
                            if (!lSYDWID.Equals(""))
                                SalesUnitComboBox.SelectedValue = lSYDWID;
                            else
                                SalesUnitComboBox.SelectedIndex = 0;
                        }
                        if (!GetOption(100860000, "BJU012").Equals(""))
                        {
                            // Defaulting TYBZ to 'N' here and to ' ' elsewhere has the same
                            // effect: only rows explicitly marked 'Y' are excluded.
                            TComboBox.SetComboBox("DBERP", CategoryCombo, @"select XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC from XLXSBJFL where isnull(XLXSBJFL_TYBZ,'N')<>'Y'
                                                                       and not exists(select 1 from XLXSBJFLKH where XLXSBJFLKH_BJFLID=XLXSBJFL_BJFLID)
                                                                       and " + CMISproDataBase.GetWhereEqual("XLXSBJFL_BJFLID", GetOption(100860000, "BJU012")) + " order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID ", false);
                        }
                        else
                        {
                            TComboBox.SetComboBox("DBERP", CategoryCombo, @"select XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC from XLXSBJFL where isnull(XLXSBJFL_TYBZ,'N')<>'Y'
                                                                       and not exists(select 1 from XLXSBJFLKH where XLXSBJFLKH_BJFLID=XLXSBJFL_BJFLID)
                                                                     order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID ", false);
                        }
                    }
                    // Only plain ADD picks a default category; BILLADD keeps whatever selection
                    // the combo already has. BJU019 names the default, and the first item is used
                    // when that option is blank.
                    if (ControlState == TControlState.ADD && CategoryCombo.ItemsCount > 0)
                    {
                        string lBJFLID = GetOption(100860000, "BJU019").Trim();
                        if (!lBJFLID.Equals(""))
                            CategoryCombo.SelectedValue = lBJFLID;
                        else
                            CategoryCombo.SelectedIndex = 0;
                    }
                }
                else
                {
                    // Other editable states (not add): the customer selection carried on the page
                    // decides the mode.
                    if (!cbxKHID.SelectedValue.Trim().Equals(""))
                    {
                        if (XSCBXKHID())
                        {
                            // The customer and sales-unit combos are repopulated only on the
                            // initial request, not on postbacks. Their visibility is still set on
                            // every call.
                            if(!IsPostBack)
                                TComboBox.SetComboBox("DBERP", cbxKHID, String.Format("select KH_KHID,KH_MC from KH where KH_KHID='{0}' order by KH_KHID", cbxKHID.SelectedValue.Trim().Replace("'", "''")), false);
                            cbxKHID.Visible = true;
                            SalesUnitComboBox.Visible = false;
                        }
                        else
                        {
                            if (!IsPostBack)
                                TComboBox.SetComboBox("DBERP", SalesUnitComboBox, "select GS_SYDWID,GS_GSMC from GS where 1=1 order by GS_SYDWID", false);
                            cbxKHID.Visible = false;
                            SalesUnitComboBox.Visible = true;
                        }

                        // This category loading repeats the add-state logic: customer-linked
                        // categories, filtered by BJU012, with a fallback to categories linked to
                        // no customer.
                        sql.Clear();
                        sql.Add("select XLXSBJFLKH_BJFLID,XLXSBJFL_BJFLMC ");
                        sql.Add("from XLXSBJFLKH ");
                        sql.Add("left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJFLKH_BJFLID ");
                        sql.Add("where XLXSBJFLKH_KHID=:pKHID ");
                        sql.Add("order by XLXSBJFL_XSXH,XLXSBJFLKH_BJFLID");
                        sql.ParamByName("pKHID").Value = cbxKHID.SelectedValue.Trim();
                        DataSet ds0 = database.OpenDataSet(sql);
                        if (ds0.Tables[0].Rows.Count > 0)
                        {
                            string strBJU012 = GetOption(100860000, "BJU012");
                            CategoryCombo.ClearItems();
                            for (i = 0; i < ds0.Tables[0].Rows.Count; i++)
                            {
                                if (!strBJU012.Equals(""))
                                {
                                    strBJU012 = "," + strBJU012 + ",";
                                    if (strBJU012.Contains("," + ds0.Tables[0].Rows[i]["XLXSBJFLKH_BJFLID"].ToString().Trim() + ","))
                                    {
                                        CategoryCombo.Items.Add(new ListItem(ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLMC"].ToString().Trim(), ds0.Tables[0].Rows[i]["XLXSBJFLKH_BJFLID"].ToString().Trim()));
                                    }
                                }
                                else
                                    CategoryCombo.Items.Add(new ListItem(ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLMC"].ToString().Trim(), ds0.Tables[0].Rows[i]["XLXSBJFLKH_BJFLID"].ToString().Trim()));
                            }
                        }
                        else
                        {
                            sql.Clear();
                            sql.Add("select XLXSBJFL_BJFLID,XLXSBJFL_BJFLMC from XLXSBJFL where isnull(XLXSBJFL_TYBZ,' ')<>'Y'");
                            sql.Add(" and not exists(select 1 from XLXSBJFLKH where XLXSBJFLKH_BJFLID=XLXSBJFL_BJFLID) ");
                            if (!GetOption(100860000, "BJU012").Equals(""))
                            {
                                sql.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJFL_BJFLID", GetOption(100860000, "BJU012")));
                            }
                            sql.Add(" order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID");
                            ds0 = null;
                            ds0 = database.OpenDataSet(sql);
                            CategoryCombo.ClearItems();
                            for (i = 0; i < ds0.Tables[0].Rows.Count; i++)
                            {
                                CategoryCombo.Items.Add(new ListItem(ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLMC"].ToString().Trim(), ds0.Tables[0].Rows[i]["XLXSBJFL_BJFLID"].ToString().Trim()));
                            }
                        }
                        // The current customer id and name are copied into the Previous* hidden
                        // fields when a customer is selected.
                        PreviousCustomerId.Value = txtKHID.Text.ToString();
                        PreviousCustomerName.Value = CustomerCode.Text.ToString();
                    }
                    else
                    {
                        // Without a customer, sales units are reloaded on every request here,
                        // unlike the postback-guarded reload above.
                        TComboBox.SetComboBox("DBERP", SalesUnitComboBox, "select GS_SYDWID,GS_GSMC from GS where 1=1 order by GS_SYDWID", false);
                        cbxKHID.Visible = false;
                        SalesUnitComboBox.Visible = true;
                        if (!GetOption(100860000, "BJU012").Equals(""))
                        {
                            TComboBox.SetComboBox("DBERP", CategoryCombo, @"select XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC from XLXSBJFL where isnull(XLXSBJFL_TYBZ,'N')<>'Y'
                                                                       and not exists(select 1 from XLXSBJFLKH where XLXSBJFLKH_BJFLID=XLXSBJFL_BJFLID)
                                                                     and " + CMISproDataBase.GetWhereEqual("XLXSBJFL_BJFLID", GetOption(100860000, "BJU012")) + " order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID ", false);
                        }
                        else
                        {
                            TComboBox.SetComboBox("DBERP", CategoryCombo, @"select XLXSBJFL_BJFLID, XLXSBJFL_BJFLMC from XLXSBJFL where isnull(XLXSBJFL_TYBZ,'N')<>'Y'
                                                                       and not exists(select 1 from XLXSBJFLKH where XLXSBJFLKH_BJFLID=XLXSBJFL_BJFLID)
                                                                     order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID ", false);
                        }
                    }
                }

                // Departments are optionally limited by option HJU006; when the option is blank,
                // the "1=1" base lets every department through.
                string lBMSQL = " SELECT BM_BMID,BM_MC FROM BM where 1=1 ";
                if (!String.IsNullOrEmpty(GetOption(100860000, "HJU006").Trim()))
                {
                    lBMSQL += " and " + CMISproDataBase.GetWhereEqual("BM_BMID", GetOption(100860000, "HJU006").Trim());
                }

                lBMSQL += " order by BM_BMID";
                TComboBox.SetComboBox("DBERP", SalesDeptCombo, lBMSQL, true);
                // In the add states, a department list with exactly two entries gets its second
                // entry selected automatically.
                if (ControlState == TControlState.ADD || ControlState == TControlState.BILLADD)
                {
                    if (SalesDeptCombo.ItemsCount == 2)
                        SalesDeptCombo.SelectedIndex = 1;
                }

                // Bill types come from XLXSBJDYZZ1 rows whose price table and factor match a BJD
                // factor in XLXSTZYZ, where that factor is also linked to the selected category in
                // XLXSBJFLYZ. The category must therefore be settled before this line.
                TComboBox.SetComboBox("DBERP", BillTypeComboBox, " select XLXSBJDYZZ1_PJLX,SFPJ_PJMC from XLXSBJDYZZ1 left join SFPJ on SFPJ_PJLX=XLXSBJDYZZ1_PJLX where 1=1 " +
                                            " and exists ( select 1 from XLXSTZYZ where XLXSBJDYZZ1_JGBID = XLXSTZYZ_JGBID and XLXSTZYZ_YZID = XLXSBJDYZZ1_YZID and XLXSTZYZ_MXBH ='BJD' " +
                                            " and exists ( select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID = '" + CategoryCombo.SelectedValue.Trim().Replace("'", "''") + @"' and XLXSBJFLYZ_YZID = XLXSTZYZ_YZID )) " +
                                            " order by XLXSBJDYZZ1_PJLX", true);
                // Payment terms are filtered by the same category/factor chain, and rows whose
                // term text is a single space are skipped.
                TComboBox.SetComboBox("DBERP", PaymentTermCombo, " select XLXSBJDYZZ8_FKQXNR as ID,XLXSBJDYZZ8_FKQXNR as NAME from XLXSBJDYZZ8 where XLXSBJDYZZ8_FKQXNR<>' ' " +
                                            " and exists ( select 1 from XLXSTZYZ where XLXSBJDYZZ8_JGBID = XLXSTZYZ_JGBID and XLXSTZYZ_YZID = XLXSBJDYZZ8_YZID and XLXSTZYZ_MXBH ='BJD' "+
                                            " and exists ( select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID = '" + CategoryCombo.SelectedValue.Trim().Replace("'", "''") + @"' and XLXSBJFLYZ_YZID = XLXSTZYZ_YZID )) order by ID", true);
                // Budget nodes and suppliers are limited to rows not marked disabled, and budget
                // nodes display as "ZJM|name".
                TComboBox.SetComboBox("DBERP", BudgetNodeCombo, "select YSJD_YSJDID as ID,rtrim(YSJD_ZJM) || '|'|| rtrim(YSJD_YSJDMC) as NAME from YSJD WHERE ISNULL(YSJD_TYBZ, 'N') <> 'Y' ORDER BY YSJD_ZJM ", true);
                TComboBox.SetComboBox("DBERP", SupplierCombo, "select YSDW_GYSID AS ID,GYS_MC AS NAME from YSDW left join GYS on GYS_GYSID = YSDW_GYSID WHERE ISNULL(YSDW_TYBZ, 'N') <> 'Y' ORDER BY ID ", true);
                // Provinces are the XZQH rows whose parent is '86'. The city and county lists
                // below depend on the selection that survives this reload.
                TComboBox.SetComboBox("DBERP", cbxKHSZDPRO, "select XZQH_XZQHID,XZQH_PROVINCE from XZQH where XZQH_FID = '86' ORDER BY XZQH_XZQHID ", true);
                // Cities are rebuilt only when a province is selected: a blank entry comes first,
                // and rows with an empty city name are skipped. When no province is selected, the
                // city list is left as it was.
                if (!cbxKHSZDPRO.SelectedValue.Trim().Equals(""))
                {
                    sql.Clear();
                    sql.Add(" select XZQH_XZQHID,XZQH_CITY from XZQH where XZQH_FID = :pFID ");
                    sql.Add(" order by XZQH_XZQHID ");
                    sql.ParamByName("pFID").Value = cbxKHSZDPRO.SelectedValue.Trim();
                    ds = database.OpenDataSet(sql);
                    cbxKHSZDCITY.ClearItems();
                    cbxKHSZDCITY.Items.Add(new ListItem("", ""));
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            if (!ds.Tables[0].Rows[i]["XZQH_CITY"].ToString().Trim().Equals(""))
                            {
                                cbxKHSZDCITY.Items.Add(new ListItem(ds.Tables[0].Rows[i]["XZQH_CITY"].ToString().Trim(), ds.Tables[0].Rows[i]["XZQH_XZQHID"].ToString().Trim()));
                            }
                        }
                    }
                }
                // Counties follow the same pattern, keyed on the city selection that is current
                // after the city rebuild.
                if (!cbxKHSZDCITY.SelectedValue.Trim().Equals(""))
                {
                    sql.Clear();
                    sql.Add(" select XZQH_XZQHID,XZQH_COUNTY from XZQH where XZQH_FID = :pFID ");
                    sql.Add(" order by XZQH_XZQHID ");
                    sql.ParamByName("pFID").Value = cbxKHSZDCITY.SelectedValue.Trim();
                    ds = database.OpenDataSet(sql);
                    cbxKHSZDCOUNTY.ClearItems();
                    cbxKHSZDCOUNTY.Items.Add(new ListItem("", ""));
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            if (!ds.Tables[0].Rows[i]["XZQH_COUNTY"].ToString().Trim().Equals(""))
                            {
                                cbxKHSZDCOUNTY.Items.Add(new ListItem(ds.Tables[0].Rows[i]["XZQH_COUNTY"].ToString().Trim(), ds.Tables[0].Rows[i]["XZQH_XZQHID"].ToString().Trim()));
                            }
                        }
                    }
                }

                sql.Clear();
                // The self-join maps each salesperson's XSY_SJXSYBH to the superior's XSY_TXY and
                // XSY_ZJM. DISTINCT leaves one row per superior, so the list holds only people who
                // are someone's superior.
                sql.Add("select distinct SJ.SJXSYMC,SJ.XSY_ZJM from XSY left join (select XSY_TXY as SJXSYMC, XSY_XSYBH as XSYBH,XSY_ZJM from XSY) SJ on SJ.XSYBH=XSY_SJXSYBH "); 
                sql.Add(" where isnull(XSY_SJXSYBH,' ')<>' ' order by SJ.XSY_ZJM,SJ.SJXSYMC");
                ds = database.OpenDataSet(sql);
                SalesManagerCombo.ClearItems();
                // The blank first entry is added only when at least one superior exists; otherwise
                // the combo stays empty.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    SalesManagerCombo.Items.Add(new ListItem("", ""));
                    for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        txy = ds.Tables[0].Rows[i][0].ToString().Trim();
                        zjm = ds.Tables[0].Rows[i][1].ToString().Trim();
                        if (zjm.Equals(""))
                            zjm = CMISproConvert.ConvertZJM(txy).Trim();
                        SalesManagerCombo.Items.Add(new ListItem(zjm + "|" + txy, txy));
                    }
                }

                // With no manager chosen, the referrer list holds every enabled salesperson. When
                // HJU006 is set, it is restricted to the matching departments plus salespeople
                // with a blank department.
                if (SalesManagerCombo.SelectedValue.Trim().Equals(""))
                {
                    sql.Clear();
                    sql.Add("select XSY_TXY,XSY_ZJM,XSY_SJ from XSY where isnull(XSY_TYBZ,' ')<>'Y' ");
                    if (!String.IsNullOrEmpty(GetOption(100860000, "HJU006").Trim()))
                    {
                        sql.Add(" and (" + CMISproDataBase.GetWhereEqual("XSY_BMID", GetOption(100860000, "HJU006").Trim()));
                        sql.Add(" or isnull(XSY_BMID, ' ') = ' ') ");
                    }

                    sql.Add(" order by XSY_ZJM,XSY_TXY");
                    ds = database.OpenDataSet(sql);
                    ReferrerCombo.ClearItems();
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        ReferrerCombo.Items.Add(new ListItem("", ""));
                        for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            txy = ds.Tables[0].Rows[i][0].ToString().Trim();
                            zjm = ds.Tables[0].Rows[i][1].ToString().Trim();
                            sj = ds.Tables[0].Rows[i][2].ToString().Trim();
                            if (zjm.Equals(""))
                                zjm = CMISproConvert.ConvertZJM(txy).Trim();
                            ReferrerCombo.Items.Add(new ListItem(zjm + "|" + txy + "|" + sj, txy));
                        }
                    }
                }
                else
                {
                    // With a manager chosen, only enabled salespeople whose superior's XSY_TXY
                    // equals that manager are listed, under the same optional department rule.
                    sql.Clear();
                    sql.Add("select XSY_TXY,XSY_ZJM,XSY_SJ from XSY left join (select XSY_TXY as SJXSYMC, XSY_XSYBH as XSYBH from XSY) SJ on SJ.XSYBH=XSY_SJXSYBH");
                    sql.Add(" where isnull(XSY_TYBZ,' ')<>'Y' and SJ.SJXSYMC=:pSJXSYMC ");
                    if (!String.IsNullOrEmpty(GetOption(100860000, "HJU006").Trim()))
                    {
                        sql.Add(" and (" + CMISproDataBase.GetWhereEqual("XSY_BMID", GetOption(100860000, "HJU006").Trim()));
                        sql.Add(" or isnull(XSY_BMID, ' ') = ' ') ");
                    }
                    sql.Add(" order by XSY_ZJM,XSY_TXY");
                    sql.ParamByName("pSJXSYMC").Value = SalesManagerCombo.SelectedValue.Trim();
                    ds = database.OpenDataSet(sql);
                    ReferrerCombo.ClearItems();
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        ReferrerCombo.Items.Add(new ListItem("", ""));
                        for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            txy = ds.Tables[0].Rows[i][0].ToString().Trim();
                            zjm = ds.Tables[0].Rows[i][1].ToString().Trim();
                            sj = ds.Tables[0].Rows[i][2].ToString().Trim();
                            if (zjm.Equals(""))
                                zjm = CMISproConvert.ConvertZJM(txy).Trim();
                            ReferrerCombo.Items.Add(new ListItem(zjm + "|" + txy + "|" + sj, txy));
                        }
                    }
                }

                // Sales areas must be enabled and allowed by the category's XSQYIDS list, and a
                // blank list allows every area. For example, the list "01,03" becomes ",01,03,",
                // which matches area 03 through '%,03,%' but not area 3.
                TComboBox.SetComboBox("DBERP", SalesAreaCombo, String.Format(@"select XSQY_XSQYID,XSQY_XSQYMC from XSQY where isnull(XSQY_TYBZ,' ')<>'Y' 
                                                and exists(select 1 from XLXSBJFL where XLXSBJFL_BJFLID='{0}'
                                                          and (isnull(XLXSBJFL_XSQYIDS,' ')=' ' or ','||rtrim(XLXSBJFL_XSQYIDS)||',' like '%,'||rtrim(XSQY_XSQYID)||',%')
                                                          ) order by XSQY_XSQYID", CategoryCombo.SelectedValue.Trim().Replace("'", "''")), true);

                dicBJCLHQ = XLBJDUtils.GetProductCategoryPrices(CategoryCombo.SelectedValue.Trim(),QuoteDate.Text);
                cplbDefaultBJCL = XLBJDUtils.GetProductCategoryMaterials(CategoryCombo.SelectedValue.Trim());

                // Once the quote has detail lines in XLXSBJDMX, the price table is locked: only
                // the current table is reloaded. Otherwise SetcbxJGBID builds the selectable list.
                if (CMISproDataBase.ExistsRecord("DBERP", String.Format("select top 1 XLXSBJDMX_BJDID from XLXSBJDMX where XLXSBJDMX_BJDID='{0}'", txtBJDID.Text.Trim().Replace("'", "''"))))
                {
                    sql.Clear();
                    sql.Add("select XLXSJGB_JGBID,XLXSJGB_YXQS,XLXSJGB_YXQZ,XLXSJGB_JGBMC from XLXSJGB where XLXSJGB_MXBH in ('JGB','JGE') and XLXSJGB_JGBID=:pJGBID ");
                    if (!GetOption(100860018, "BJU016").Equals(""))
                    {
                        sql.Add(" and (isnull(XLXSJGB_CPMLID,' ')=' ' or " + CMISproDataBase.GetWhereEqual("XLXSJGB_CPMLID", GetOption(100860018, "BJU016")) + ") ");
                    }
                    sql.Add(" order by XLXSJGB_YXQS desc,ISNULL(XLXSJGB_YXQZ,'9999-12-31') desc, XLXSJGB_JGBID ");
                    sql.ParamByName("pJGBID").Value = InstitutionCombo.SelectedValue.Trim();

                    ds = database.OpenDataSet(sql);
                    InstitutionCombo.ClearItems();
                    for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string lJGBID = ds.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim();
                        string yxqs = ds.Tables[0].Rows[i]["XLXSJGB_YXQS"].ToString().Trim();
                        string yxqz = ds.Tables[0].Rows[i]["XLXSJGB_YXQZ"].ToString().Trim();
                        string jgbmc = ds.Tables[0].Rows[i]["XLXSJGB_JGBMC"].ToString().Trim();

                        if (yxqs.Equals(""))
                            yxqs = "--";
                        else
                            yxqs = CMISproConvert.ConvertDate(yxqs);
                        if (yxqz.Equals(""))
                            yxqz = "--";
                        else
                            yxqz = CMISproConvert.ConvertDate(yxqz);
                        if (XLBJDUtils.IsJGEJGB(lJGBID))
                        {
                            InstitutionCombo.Items.Add(new ListItem(lJGBID + "|" + jgbmc, lJGBID));
                        }
                        else
                        {
                            // Unlike the bill-view branch, these items carry no market-price
                            // suffix.
                            if (jgbmc.Equals(""))
                                InstitutionCombo.Items.Add(new ListItem(lJGBID + "|" + yxqs + "至" + yxqz, lJGBID));
                            else
                                InstitutionCombo.Items.Add(new ListItem(lJGBID + "|" + yxqs + "至" + yxqz + "|" + jgbmc , lJGBID));
                        }
                    }
                }
                else
                    SetcbxJGBID();

            }
        

            // From here on the code runs for both branches and uses whatever category is finally
            // selected.
            bjflxx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            // Each flag is passed as true only when its hidden field holds exactly "Y".
            lHidJSLMList = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(),IsXjyFlag.Value.Equals("Y"),IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));
            // The CZJSXY combo is always rebuilt with three fixed entries: blank, "Y" and "N".
            cbxCZJSXY.ClearItems();
            cbxCZJSXY.Items.Add(new ListItem("",""));
            cbxCZJSXY.Items.Add(new ListItem("有", "Y"));
            cbxCZJSXY.Items.Add(new ListItem("无", "N"));
            cbxCZJSXY.ShowValue = false;
            // The factor setup runs only when the posted form has no BBYS field. This includes
            // requests that post no form at all; when BBYS is present, the stored factor boxes are
            // left untouched.
            if (Request.Form["BBYS"] == null)
            {
                // Every key read below must be present in the returned dictionary, because the
                // Dictionary indexer throws KeyNotFoundException for a missing key.
                dicBJDYZ = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                BjdFactorBox.Text = dicBJDYZ["BJDYZ"];
                txtTJYSList.Text = dicBJDYZ["TJYSList"];
                txtYZWPIDList.Text = dicBJDYZ["YZWPIDList"];
                txtReadOnlyYZ.Text = dicBJDYZ["ReadOnlyYZ"];
                txtZDWPIDList.Text = dicBJDYZ["ZDWPIDList"];
                ApprovalFactorIdBox.Text = dicBJDYZ["PFYZ"];
                BomFactorBox.Text = dicBJDYZ["BTYZ"];
                SalesAmountBox.Text = dicBJDYZ["XSJEYZ"];
                // The columns are rebuilt from the trimmed box texts just assigned, so the boxes
                // must be filled before this call.
                ReBuildYZColByBJFL(this.BjdFactorBox.Text.Trim(), this.txtTJYSList.Text.Trim(), this.txtYZWPIDList.Text.Trim(), this.txtReadOnlyYZ.Text.Trim(), this.txtZDWPIDList.Text.Trim());
                AdjustPriceBox.Text = bjflxx.InvestPriceBookQuote;
                AdjustBjdPathBox.Text = bjflxx.InvestQuoteAcquirePath;
                // The layout uses the two adjust boxes just set from the category info, together
                // with the decimal-place setting and the column list computed above.
                ApplyQuoteCategoryLayout(AdjustPriceBox.Text.Trim(), AdjustBjdPathBox.Text.Trim(), SalesDecimalPlaces,lHidJSLMList);
                // The quality-rule button is shown whenever QualityRuleCount is any non-empty
                // string.
                if (!bjflxx.QualityRuleCount.Equals(""))
                    ZlgzclsButton.Visible = true;
                else
                    ZlgzclsButton.Visible = false;
            }
        
            // The label and link texts switch between customer wording and sales-unit wording,
            // depending on which combo the branches above left visible.
            if (cbxKHID.Visible)
            {
                lblSYDWID.Text = "客户：";
                linkSYDWID.Text = "客户";
                linkSYDWID.ToolTip = "客户调整";
                lblKH.Text = "售前客户：";
                linkKH.Text = "售前客户";
            }
            else
            {
                lblSYDWID.Text = "销售单位：";
                linkSYDWID.Text = "销售单位";
                linkSYDWID.ToolTip = "销售单位调整";
                lblKH.Text = "客户：";
                linkKH.Text = "客户";
            }
        // The base class runs after every list, selection and visibility flag is final.
        base.SetComboxItems();
        }
    }
}
