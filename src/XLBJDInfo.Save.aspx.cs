/*
 * Runs the quote page's save hooks. Before the save, it fills derived header fields, gets a quote
 * number for new or copied quotes, and renumbers the detail rows. After the save, it links the
 * workflow, reads the previous quote's category and price table, and runs the summary-table
 * writes, total recalculation, detail requery and project-name rows in one database transaction.
 * It then reloads the form. State passes between the steps: State is set before the save and read
 * after it, txtOLDBJDID2 holds the source quote id until it is overwritten, and dberp, SQL,
 * bidCategory and bWQFZ must be set before the header helper runs.
 */
using System;
using System.Orm;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS.Data;
using BraraRia.N_MISPROAS.Control;
using BraraRia.N_PUBLIC.Data;
using BraraRia.N_PUBLIC.Control;

using BraraRia.N_AJAXGRIDVIEW.Control;
using BraraRia.N_AJAXGRIDVIEW.Data;

using System.Data.SqlClient;
using System.Data.Common;
using BraraRia.N_MISPRO;
using BraraRia.N_CONTROL;
using Newtonsoft.Json.Linq;
using System.Linq;
using BraraRia.N_MISPROAS;
using BraraRia.N_WORKFLOW.Control;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Entity;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Returns false to stop the save when no quote number could be obtained; otherwise the
        /// result comes from the base class.
        /// </summary>
        protected override Boolean Master_BeforeSaveAction(Object sender, EventArgs e)
        {

            // The region is the most specific level chosen: county, then city, then province. For
            // example, an empty county and city "X" give "X"; if nothing is chosen the region is
            // "".
            if (!cbxKHSZDCOUNTY.SelectedValue.Trim().Equals(""))
            {
                this.RegionIdField.Value = cbxKHSZDCOUNTY.SelectedValue.Trim();
            }
            else if (!cbxKHSZDCITY.SelectedValue.Trim().Equals(""))
            {
                this.RegionIdField.Value = cbxKHSZDCITY.SelectedValue.Trim();
            }
            else if (!cbxKHSZDPRO.SelectedValue.Trim().Equals(""))
            {
                this.RegionIdField.Value = cbxKHSZDPRO.SelectedValue.Trim();
            }
            else
            {
                this.RegionIdField.Value = "";
            }

            // Number assignment and applicant stamping happen only for new or copied quotes; an
            // update keeps the stored values.
            if (ControlState == TControlState.Insert || ControlState == TControlState.Copy)
            {
                if (txtBJDID.Text.Trim().Equals(""))  //如果报价单id为空，则自动获取编号并设置id值
                {
                    string sMsg = string.Empty;
                    string sID = string.Empty;
                    // A non-empty sMsg means no number was produced, so the message is shown and
                    // the save is cancelled; otherwise sID becomes the quote id.
                    XLBJDUtils.GetBJDID(RegionIdField.Value.Trim(), CategoryCombo.SelectedValue.Trim(), SalesUnitComboBox.SelectedValue.Trim(), 100860000, CopperPrice.Value, ref sID, ref sMsg);
                    if (!string.IsNullOrEmpty(sMsg))
                    {
                        ShowMessage(sMsg);
                        return false;
                    }

                    txtBJDID.Text = sID;
                }
                txtSQR.Value = CurSession.UserName;
                txtSQRGH.Value = CurSession.UserId;
                txtSQRID.Value = CurSession.RYID;
                // The date is stored through DateTime.ToString(), so its text format follows the
                // current culture.
                txtSQRQ.Value = DateTime.Now.ToString().Trim();

                //如果该分类设置了报价材料取价，则将材料取价价格表改为ZZZZZZZZ
                TDatabase dbCheck = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder checkSQL = new SqlBuilder(dbCheck);
                checkSQL.Clear();
                checkSQL.Add("select top 1 XLXSBJFLBJRHQCL_BJCLID from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID");
                checkSQL.ParamByName("pBJFLID").Value = CategoryCombo.SelectedValue.Trim();
                // If the category has at least one row in XLXSBJFLBJRHQCL, the material price
                // table is set to the fixed "ZZZZZZZZ"; otherwise it copies the institution combo
                // value.
                if (dbCheck.OpenDataSet(checkSQL).Tables[0].Rows.Count > 0)
                {
                    this.txtCLHQJGBID.Value = "ZZZZZZZZ";
                }
                else
                {
                    this.txtCLHQJGBID.Value = InstitutionCombo.SelectedValue.Trim();
                }
            }

            

            // Maintainer name, id and time are stamped on every save, including updates.
            txtWHR.Text = CurSession.UserName.Trim();
            txtWHRID.Value = CurSession.UserId.Trim();
            datWHSJ.Value = CMISproConvert.ConvertTime(DateTime.Now.ToString());                

            //把单头Entity赋值
            entity.BJDID = txtBJDID.Text;

            //将定金限期内容与下拉框赋值
            if (!PaymentTermCombo.Visible)
            {
                // A hidden payment-term combo is cleared so no value is saved from it; a visible
                // one is copied into txtFKQXNR.
                PaymentTermCombo.SelectedValue = "";
            }
            else
            {
                txtFKQXNR.Text = PaymentTermCombo.SelectedValue;
            }

            //将批价类型与下拉框赋值
            if (!BillTypeComboBox.Visible)
            {
                BillTypeComboBox.SelectedValue = "";
            }

            //如果铜价不显示，则保存时赋值为0
            if (!CopperPrice.Visible)
            {
                // Hidden copper and aluminium prices are saved as 0. After the save, these values
                // become txtOLDTJ and txtOLDLJ for the edit-time comparison.
                CopperPrice.Value = 0;
            }
            //同上，如果不显示，则保存时赋值为0
            if (!AluminumPrice.Visible)
            {
                AluminumPrice.Value = 0;
            }

            //同时给明细赋序号
            int idx = pgBar.PageSize * (pgBar.CurrentPageIndex - 1) + 1;

            // BeginUpdate pairs with EndUpdate below and brackets every EditRow call. The first
            // sequence number is PageSize*(CurrentPageIndex-1)+1, so page 3 with 20 rows per page
            // starts at 41.
            QuoteDetailGrid.BeginUpdate();

            //处理报价因子对应的字段
            string[] strTZYZ = BjdFactorBox.Text.Trim().Split(',');
            // The factor box holds comma-separated entries. The text before '|' names the column
            // "TZYZ_"+name, and an entry ending in "()" sets that column to "0". For example,
            // "A|x()" zeroes TZYZ_A on each new row not marked for deletion.
            foreach (GridViewRow row in QuoteDetailGrid.NewRows) //因子以()结尾时，将对应TZYZ_列的值置为0
            {
                // Rows whose EditAction is "D" are being deleted, so neither factor edits nor
                // sequence numbers apply to them.
                if (!row.Attributes["EditAction"].Equals("D"))
                {
                    for (int i = 0; i < QuoteDetailGrid.Columns.Count; i++)
                    {

                        if (QuoteDetailGrid.Columns[i].DataField.StartsWith("TZYZ_"))
                        {
                            for (int j = 0; j < strTZYZ.Length; j++)
                            {
                                if (QuoteDetailGrid.Columns[i].DataField.Equals("TZYZ_" + strTZYZ[j].Split('|')[0]) && strTZYZ[j].EndsWith("()"))
                                    QuoteDetailGrid.EditRow(row, QuoteDetailGrid.Columns[i].DataField, "0");
                            }
                        }

                    }
                }
                //当没有进行筛选时，处理序号赋值
                if (!IsFilterState())
                {
                    // With no filter active, the remaining rows get consecutive numbers in NewRows
                    // order, for example 41, 42, 43; with a filter the sequence column is left as
                    // it is here.
                    if (!row.Attributes["EditAction"].Equals("D") && idx > 0)
                    {
                        QuoteDetailGrid.EditRow(row, "XLXSBJDMX_XSSX", Convert.ToString(idx++));
                    }
                }
            }

            // The customer id comes from whichever of the text box or the combo is visible.
            if (txtKHID.Visible)
            {
                this.txtHidKHID.Value = txtKHID.Text.Trim();
            }
            else
            {
                this.txtHidKHID.Value = cbxKHID.SelectedValue.Trim();
            }

            QuoteDetailGrid.EndUpdate();
            
                            
            // The control state is saved so the after-save step can tell an update from an insert
            // or copy.
            State = ControlState;

            return base.Master_BeforeSaveAction(sender, e);
        }

        /// <summary>
        /// Runs after the base save: it links the workflow, writes the dependent tables inside one
        /// transaction, then reloads the page data and refreshes the form; it returns false if the
        /// transaction failed.
        /// </summary>
        protected override Boolean Master_AfterSaveAction(Object sender, EventArgs e)
        {
            // The referrer is kept both as its saved value and as the displayed text.
            txtTXYold.Value = ReferrerCombo.SelectedValue.Trim();
            txtTXY.Text = ReferrerCombo.SelectedValue.Trim();

            //关联工作流
            if (State != TControlState.Update)
            {
                // Workflow ids are taken from the current workflow only when the quote is not an
                // update; updates keep the ids already in the fields. Either way, those fields
                // then give the status name.
                txtWFID.Value = this._CurWorkFlow.WFID;
                txtWFINST.Value = this._CurWorkFlow.WFInst.ToString();
                txtWPID.Value = this._CurWorkFlow.WPID;
            }

            txtLCZT.Text = this._CurWorkFlow.GetWPName(txtWFID.Value.Trim(), txtWPID.Value.Trim());
            //2、当从剪切板中删除掉了行数，只剩10行及以下，此时需要对当前页数处理
            iCountMX = FixDisplaySequence();

            // Any pending logic message is moved into sLogicValid and the field is cleared, so
            // steps inside the transaction can write a fresh message; both are shown after the
            // commit.
            sLogicValid = txtLogicValid.Value.Trim();
            txtLogicValid.Value = "";

            string sOldBJFLID = "";
            string sOldJGBID = "";
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder strSQL = new SqlBuilder(db);
            strSQL.Clear();
            strSQL.Add("select XLXSBJD_BJFLID,XLXSBJD_SYDWID,XLXSBJD_FKQXNR,XLXSBJD_PJLX,");
            strSQL.Add("       XLXSBJD_BJRQ,XLXSBJD_JGBID,XLXSBJD_TJ,XLXSBJD_LJ,");
            strSQL.Add("       XLXSBJD_BJSM,XLXSBJD_BXSM,XLXSBJD_SQRGH ");
            strSQL.Add("  from XLXSBJD");
            strSQL.Add(" where XLXSBJD_BJDID=:pOLDBJDID");
            // Loads the header of the quote in txtOLDBJDID2; here only its category and price
            // table are read, while the full row set stays in dsOLDBJD.
            strSQL.ParamByName("pOLDBJDID").Value = txtOLDBJDID2.Value;
            dsOLDBJD = db.OpenDataSet(strSQL);

            //记录原始报价单的分类和价格表
            if (dsOLDBJD.Tables[0].Rows.Count > 0)
            {
                // When no row matches, both values stay "", which keeps bWQFZ false.
                sOldBJFLID = dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                sOldJGBID = dsOLDBJD.Tables[0].Rows[0]["XLXSBJD_JGBID"].ToString().Trim();
            }


            string sError = "";
            // bjflxx supplies both the category fields used by the helpers and the check flag
            // passed to ShowBJSLYZZCheckOrZDFX.
            PricingCategoryInfo bjflxx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            // The save steps below (HandleHeadForInsertOrCopy ... HandleMinPriceAfterCopy) read the page's dberp, SQL and
            // bidCategory: they are this transaction's database, command and the quote's category.
            dberp = db; SQL = strSQL; bidCategory = bjflxx;
            pzxx = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            try
            {
                // Everything up to CommitTrans shares this transaction. Any exception rolls it
                // back, shows sError (always "" here) plus the exception message, clears the logic
                // message and returns false.
                db.BeginTrans();
                // bWQFZ is set only for a copy that keeps the previous quote's category and price
                // table while the configuration's QuoteUnitAuxiliary is "Y"; then the summary rows
                // are copied from the old quote instead of rebuilt.
                bWQFZ = false;
                //如果同一分类下，则判断该分类是否物权发至  
                if (!sOldBJFLID.Equals("") && !sOldBJFLID.Equals("")
                    && CategoryCombo.SelectedValue.Trim().Equals(sOldBJFLID)
                    && InstitutionCombo.SelectedValue.Trim().Equals(sOldJGBID)
                    && ctrlState.Value.Equals("C")
                    && pzxx.QuoteUnitAuxiliary.Equals("Y"))
                {
                    bWQFZ = true;
                }

                ///对单头表的插入复制的处理
                HandleHeadForInsertOrCopy();

                /* 4、处理主表的明细表的插入复制 */
                CopyDetailRowsForCopy();

                /** 5、处理自动取价的可能问题 */
                HandleMinPriceAfterCopy();

                // This must come after HandleHeadForInsertOrCopy, which reads txtOLDBJDID2 as the
                // quote to copy from; from now on it holds this quote's id.
                txtOLDBJDID2.Value = txtBJDID.Text.Trim();

                //记录该条报价单的价格基础，以便判断报价单变化规则
                txtOldJGBID.Value = InstitutionCombo.SelectedValue.Trim();

                //记录价格材料取价表参考信息
                InsertCostItems(db, strSQL, txtBJDID.Text.Trim(), InstitutionCombo.SelectedValue.Trim(), ClassIdList.Text.Trim(), CurSession);

                //重新计算一次讨论表的合同总计   
                XLBJDCalcUtils.CalBJDTLZL(db, strSQL, txtBJDID.Text.Trim());

                //3、当从剪切板中删除掉了行数，只剩10行及以下，此时需要对当前页数处理
                if (pgBar.CurrentPageIndex != 1 && (pgBar.CurrentPageIndex - 1) * pgBar.PageSize >= iCountMX)
                {
                    // Steps back one page when the current page starts at or past the row count.
                    // For example, page 3 with 10 rows per page and a count of 20 gives
                    // (3-1)*10=20>=20, so the page becomes 2.
                    pgBar.CurrentPageIndex = pgBar.CurrentPageIndex - 1;
                }


                // The detail query is rebuilt from the page position and every filter field, then
                // rebound, so the grid shows stored rows rather than the posted edits.
                entity.DetailItems.curPageIndex = pgBar.CurrentPageIndex;
                entity.DetailItems.curPageSize = pgBar.PageSize;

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
                entity.DetailItems.sBZBJDIDFilter = PageParam.GetRTrimString("BZBJDID");
                entity.DetailItems.sCPCFXLBZ = PageParam.GetRTrimString("CPCFXLBZ");
                entity.DetailItems.BJDID = txtBJDID.Text.Trim();
                entity.DetailItems.sXSYZJEFilter = SalesAmountBox.Text.Trim();

                entity.DetailItems.Query();
                QuoteDetailGrid.DataSource = entity.DetailItems.Entites;
                QuoteDetailGrid.DataBind();

                // After rebinding, the grid's save flag is reset to None.
                QuoteDetailGrid.SaveDataInfo.SaveDataFlag = DSaveDataFlag.None;

                //**当为限价比例系统里配置了，并且是系数报价，则给出暂定底价
                ShowBJSLYZZCheckOrZDFX(db, strSQL, txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(), GetOption(100860000, "BJU003"), bjflxx.SystemProductQuoteCheck);

                //当项目名称控制配置为Y 并且项目名称改变时，重新插入相关信息
                QuoteSettings XLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
                //1、判断配置，以及项目名称的改变
                if (XLXSBJPZXX.ProjectNameSuffixField == "Y")
                {
                    // Project-name rows are deleted and reinserted only when the configuration
                    // flag is "Y" and the name differs from the last saved one; txtOLDXM is
                    // updated afterwards in every case.
                    if (!txtOLDXM.Value.Equals(txtXM.Text.Trim()))
                    {
                        DelXLXSBJZDCZ(db, strSQL, txtBJDID.Text.Trim());
                        InsXLXSBJZDCZ(db, strSQL, txtBJDID.Text.Trim(), txtXM.Text.Trim(), CurSession);
                    }
                }
                txtOLDXM.Value = txtXM.Text.Trim();

                //如果选择新的分类进行修改单头表保存操作，则要把父ID加到单头表里
                if (!txtOLDBJDID.Value.Trim().Equals(""))
                    XLBJDUtils.UpdateTJBZ(db, strSQL, txtBJDID.Text.Trim(), "Insert");

                //保存附加信息
                SaveFJXXParams();
                // The commit happens only after every step above has succeeded, including
                // SaveFJXXParams.
                db.CommitTrans();

            }
            catch (Exception exp)
            {
                db.RollbackTrans();
                ShowMessage(sError + " " + exp.Message);

                txtLogicValid.Value = "";
                return false;
            }
            // The message written during the transaction is shown first, then the one captured
            // before it.
            if (!txtLogicValid.Value.Trim().Equals(""))
                ShowMessage(txtLogicValid.Value);

            if (!sLogicValid.Trim().Equals(""))
                ShowMessage(sLogicValid);

            txtLogicValid.Value = "";

            // Current prices become the baseline that the edit branch of HandleHeadForInsertOrCopy
            // compares against on the next save.
            txtOLDTJ.Value = CopperPrice.Value.ToString();
            txtOLDLJ.Value = AluminumPrice.Value.ToString();

            entity.sYBJDID = "";

            // The attachment, spec-group and reload steps run after the commit, on the same
            // database object, outside the rolled-back block.
            setFJXXControlState(AttachmentDiv, false, txtBJDID.Text, true, "");
            //在保存时更新下，如果是询价单那么就改为报价需求单
            XLXSBJFJXX.UpdateLBXSFJXX(txtBJDID.Text.Trim());

            //按报价单明细同步规格替换信息
            XLBJDUtils.SyncSpecGroupsFromQuoteDetails(db, CurSession, txtBJDID.Text.Trim());

            // Reloading and refreshing after the writes makes the form show the stored record.
            LoadRecord();

            RefreshForm();
            SetControlState();
            FormAreaUpdate();

            return base.Master_AfterSaveAction(sender, e);
        }


        /// <summary>
        /// Returns 0 under a filter; otherwise it returns what SetXssxAfterSave gives for this
        /// quote, which the after-save step compares with the page offset.
        /// </summary>
        private Int32 FixDisplaySequence()
        {
            iCountMX = 0;
            if (!IsFilterState())
            {
                iCountMX = SetXssxAfterSave(txtBJDID.Text.Trim());
            }
            return iCountMX;
        }

        /// <summary>
        /// 主表插入和复制时写入报价单材料汇总表和物料汇总表，修改时按新的价格更新汇总表
        /// </summary>
        private void HandleHeadForInsertOrCopy()
        {
            // ctrlState holds "I" for insert, "C" for copy and "E" for edit; any other value
            // writes nothing. Insert or copy builds the material and item summary rows, while edit
            // only reprices them.
            if (ctrlState.Value.Equals("I") || ctrlState.Value.Equals("C"))  //复制和插入时自动插入报价单材料汇总表和物料汇总表
            {
                // A copy with bWQFZ duplicates the old quote's summary rows under the new id,
                // keeping every price column and restamping only the maintainer fields.
                if (ctrlState.Value.Equals("C")
                    && bWQFZ)
                {
                    SQL.Clear();
                    SQL.Add("insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF,");
                    SQL.Add("                        XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1, ");
                    SQL.Add("                        XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
                    SQL.Add("        select :pBJDID, XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF,");
                    SQL.Add("        XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1,");
                    SQL.Add("          :pWHR,:pWHRID,:pWHSJ ");
                    SQL.Add("         from XLXSBJDCLHQ");
                    SQL.Add("         where XLXSBJDCLHQ_BJDID= :pOldBJDID ");
                    SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                    SQL.ParamByName("pOldBJDID").Value = txtOLDBJDID2.Value;
                    SQL.ParamByName("pWHR").Value = CurSession.UserName;
                    SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                    SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                    dberp.ExecSQL(SQL);


                    SQL.Clear();
                    // This mirrors the material copy above for the item summary table, using the
                    // same parameters.
                    SQL.Add("insert into XLXSBJDWLHQ(XLXSBJDWLHQ_BJDID,XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_WSJG,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_HSJGF,");
                    SQL.Add("                        XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_JGBL1,");
                    SQL.Add("                        XLXSBJDWLHQ_WHR,XLXSBJDWLHQ_WHRID,XLXSBJDWLHQ_WHSJ)");
                    SQL.Add("        select :pBJDID, XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_WSJG,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_HSJGF, ");
                    SQL.Add("        XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_JGBL1,");
                    SQL.Add("          :pWHR,:pWHRID,:pWHSJ ");
                    SQL.Add("         from XLXSBJDWLHQ");
                    SQL.Add("         where XLXSBJDWLHQ_BJDID= :pOldBJDID ");
                    SQL.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                    SQL.ParamByName("pOldBJDID").Value = txtOLDBJDID2.Value;
                    SQL.ParamByName("pWHR").Value = CurSession.UserName;
                    SQL.ParamByName("pWHRID").Value = CurSession.UserId;
                    SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                    dberp.ExecSQL(SQL);
                }
                else
                {

                    //将价格材料汇总信息保存到价格材料汇总表里
                    if (XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                    {


                        XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ(dberp, SQL, bidCategory.QuoteAcquireSource, txtBJDID.Text.Trim(), QuoteDate.Text.Trim(), BaseQuoteCheck.Checked, bidCategory.SubstituteMaterialId, bidCategory.LinkedMaterialId, CopperPrice.Value, AluminumPrice.Value, CurSession.UserName, CurSession.UserId, InstitutionCombo.SelectedValue.Trim());
                    }
                    else
                    {
                        if (bidCategory.JLBJDHQChecked())     //如果基础报价则重新写入材料汇总表、物料汇总表
                        {
                            XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ_WithJGBHQ(dberp, SQL, bidCategory.QuoteAcquireSource, txtBJDID.Text.Trim(), QuoteDate.Text.Trim(), CurSession.UserName, CurSession.UserId, InstitutionCombo.SelectedValue.Trim());
                            XLBJDUtils.UpdateBJDHQByTLJ(dberp, SQL, txtBJDID.Text.Trim(), bidCategory.SubstituteMaterialId, bidCategory.LinkedMaterialId, CopperPrice.Value, AluminumPrice.Value, BaseQuoteCheck.Checked, CurSession.UserId, CurSession.UserName);
                        }
                    }

                }

            }
            else if (ctrlState.Value.Equals("E"))
            {
                //修改绑定价格材料信息的表里的价格信息
                if (!txtOLDTJ.Value.Equals(CopperPrice.Value.ToString()) || !txtOLDLJ.Value.Equals(AluminumPrice.Value.ToString()))
                {
                    XLBJDUtils.UpdateBJDHQByTLJ(dberp, SQL, txtBJDID.Text.Trim(), bidCategory.SubstituteMaterialId, bidCategory.LinkedMaterialId, CopperPrice.Value, AluminumPrice.Value, BaseQuoteCheck.Checked, CurSession.UserId, CurSession.UserName);
                }
            }
        }
    }
}
