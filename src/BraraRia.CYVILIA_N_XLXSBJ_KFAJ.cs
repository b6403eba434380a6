/*
 * Partial page class for a sales quote bill that responds to dropdown changes on the form. When
 * the bill type, payment term or sales unit changes, RefreshDetailByYZ reads the factor values
 * tied to that choice and writes them into each detail row's TZYZ_ columns. It then reprices the
 * rows through CalcRow, either in the grid's pending new rows or in detail rows reloaded from the
 * database and rebound to the grid. A budget node change looks up a matching computation route and
 * a current price table, and preselects the supplier from it. The province/city/county handlers
 * fill each child dropdown from XZQH and store the most specific chosen region id in
 * RegionIdField.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPROAS;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Recomputes every quote detail row after a factor-driving header field changes.
        /// sYZZTable, sJoinField and sTJYS are spliced into the SQL text, while sValue and the
        /// category id are bound through parameters. sMsg goes into the closing message, and
        /// bEditJGBBJLJJCL decides whether JGBBJLJJCL is written back on the grid path.
        /// </summary>
        private void RefreshDetailByYZ(string sYZZTable,string sJoinField,string sTJYS,string sParamName,string sValue,string sMsg,bool bEditJGBBJLJJCL)
        {
            // On the first page load nothing has been chosen yet, so only user-driven postbacks
            // reprice the rows.
            if(!IsPostBack)
                return ;
            // In Select state the bill is only being viewed, so its rows are left untouched.
            if(ControlState == TControlState.Select)
                 return;

            #region 根据所选因子重新计算报价信息
            // Category settings read here supply ProductQuoteDecimals for CalcRow and the
            // material-fetch settings that GetBJDMXBaseJG needs later.
            PricingCategoryInfo BJFLXXXX=XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            #region 修改相关的差异字段
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder cmd=new SqlBuilder(DBERP);
            // Lists every factor of element sTJYS for model BJD, with its value from sYZZTable or
            // 0 when that table has no row for the chosen value. For example, sYZZTable
            // "XLXSBJDYZZ1" with sJoinField "PJLX" joins on XLXSBJDYZZ1_PJLX = :pPJLX.
            cmd.Add("select XLXSTZYZ_YZID,isnull("+sYZZTable+"_YZZ,0) as YZZ from XLXSTZYZ");
            cmd.Add(" left join "+sYZZTable+" on "+sYZZTable+"_JGBID=XLXSTZYZ_JGBID and "+sYZZTable+"_YZID=XLXSTZYZ_YZID and "+sYZZTable+"_"+sJoinField+"=:"+sParamName);
            cmd.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='"+sTJYS+"'");
            // Only factors configured for the selected pricing category are kept.
            cmd.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            // Rows are ordered by display sequence, then by factor id, so factor columns are
            // written in a stable order.
            cmd.Add(" order by XLXSTZYZ_XSXH,XLXSTZYZ_YZID");
            cmd.ParamByName(sParamName).Value=sValue;
            cmd.ParamByName("pBJFLID").Value=CategoryCombo.SelectedValue.Trim();
            DataSet DS=DBERP.OpenDataSet(cmd);
            #endregion
            // With no factors for this element and category, nothing is recalculated and no
            // message is shown.
            if(DS.Tables[0].Rows.Count>0)
            {
                string BJU003=GetOption(100860000,"BJU003");
                #region 修改报价表的差异字段
                // bEdit is set when any grid row has a pending E, A or D edit action. bEdited
                // becomes true once a row has been repriced, and it controls the closing message.
                bool bEdit=false;
                bool bEdited=false;
                foreach(GridViewRow MYDR in QuoteDetailGrid.NewRows)
                {
                    if(MYDR.Attributes["EditAction"].Equals("E") || MYDR.Attributes["EditAction"].Equals("A") || MYDR.Attributes["EditAction"].Equals("D"))
                    {
                        bEdit=true;
                    }
                }
                // The else branch rebuilds all rows from GetBJDMX, so when grid rows have pending
                // edits the recalculation works on the grid's in-memory rows instead.
                if(bEdit)
                {
                    // Each factor value lands in column TZYZ_ plus its id on every new row. For
                    // example, factor "07" with value "1.5" sets TZYZ_07 to "1.5".
                    for(int n=0;n<DS.Tables[0].Rows.Count;n++)
                    {
                        string YZID=DS.Tables[0].Rows[n]["XLXSTZYZ_YZID"].ToString().Trim();
                        string TJYZZ=DS.Tables[0].Rows[n]["YZZ"].ToString().Trim();
                        foreach(GridViewRow MYDR in QuoteDetailGrid.NewRows)
                        {
                            QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "TZYZ_"+YZID, TJYZZ);
                        }
                    }
                    // Lookups for model BJD that CalcRow uses to map factor ids to their roles.
                    Dictionary<string,string> TJYZIDXX=XLBJDUtils.GetTJYZIDXX("BJD");
                    Dictionary<string,string> YZZYZIDXX=XLBJDUtils.GetTYZZYZIDXX("BJD");
                    foreach(GridViewRow MYDR in QuoteDetailGrid.NewRows)
                    {
                        bEdited=true;
                        // CalcRow reads the row including the TZYZ_ columns just edited, so the
                        // factor loop above must finish before this one.
                        Dictionary<string,double> ResultRecord=CalcRow(MYDR,TJYZIDXX,YZZYZIDXX,BJFLXXXX.ProductQuoteDecimals);
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_BJXJKD", ResultRecord["XLXSBJDMX_BJXJKD"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_BJXJJJ", ResultRecord["XLXSBJDMX_BJXJJJ"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XJBJCE", ResultRecord["XJBJCE"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_TZQCPBJ", ResultRecord["XLXSBJDMX_TZQCPBJ"].ToString());
                        // Only TZCPBJ is written with six fixed decimals (12.3456789 becomes
                        // "12.345679"); the other values use the default double formatting.
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_TZCPBJ", ResultRecord["XLXSBJDMX_TZCPBJ"].ToString("F6"));
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_CPBJ", ResultRecord["XLXSBJDMX_CPBJ"].ToString());
                        // Marks the row's last price operation as TJYZJS, a factor recalculation.
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_BJTJCZ", "TJYZJS");
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_TZQBJJE", ResultRecord["XLXSBJDMX_TZQBJJE"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_BJJE", ResultRecord["XLXSBJDMX_BJJE"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "TZHDJ", ResultRecord["TZHDJ"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_JGBBJJCL", ResultRecord["XLXSBJDMX_JGBBJJCL"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_JGBBJJCE", ResultRecord["XLXSBJDMX_JGBBJJCE"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_CLCBJCL", ResultRecord["XLXSBJDMX_CLCBJCL"].ToString());
                        // Of the three shown callers, only the bill type handler passes true, so
                        // only that change rewrites JGBBJLJJCL.
                        if(bEditJGBBJLJJCL) QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_JGBBJLJJCL", ResultRecord["XLXSBJDMX_JGBBJLJJCL"].ToString());
                        // Clears the CLCBJCLSDBZ flag to "N" now that CLCBJCL has just been
                        // recomputed.
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_TZQZDXJ", ResultRecord["XLXSBJDMX_TZQZDXJ"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_TZZDXJ", ResultRecord["XLXSBJDMX_TZZDXJ"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_ZDXJ", ResultRecord["XLXSBJDMX_ZDXJ"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_JSJG", ResultRecord["XLXSBJDMX_JSJG"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_JSJJE", ResultRecord["XLXSBJDMX_JSJJE"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_JSJJCL", ResultRecord["XLXSBJDMX_JSJJCL"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_ZDXJJCL", ResultRecord["XLXSBJDMX_ZDXJJCL"].ToString());
                        QuoteDetailGrid.EditNewRow(MYDR.RowIndex, "XLXSBJDMX_ZDXJJE", ResultRecord["XLXSBJDMX_ZDXJJE"].ToString());
                    }
                    // Applies the queued EditNewRow changes to the grid in one step.
                    QuoteDetailGrid.CommitEdit();
                }
                else
                {
                    #region 获取所有物料信息
                    // Loads the saved detail rows for the bill id in txtBJDID. These rows replace
                    // the grid's contents at the end of this branch.
                    DataSet PARS=GetBJDMX(txtBJDID.Text.Trim());
                    #endregion
                    for(int n=0;n<DS.Tables[0].Rows.Count;n++)
                    {
                        string YZID=DS.Tables[0].Rows[n]["XLXSTZYZ_YZID"].ToString().Trim();
                        string TJYZZ=DS.Tables[0].Rows[n]["YZZ"].ToString().Trim();
                        foreach(DataRow MYDR in PARS.Tables[0].Rows)
                        {
                            // Same factor-column write as on the grid path, but applied to the
                            // loaded DataRows.
                            MYDR["TZYZ_"+YZID]=TJYZZ;
                        }
                    }
                    // Category settings passed unchanged to GetBJDMXBaseJG for every row.
                    string BJFLbTZCLHQ=BJFLXXXX.InvestMaterialFetch;
                    String TBJCLID=BJFLXXXX.SubstituteMaterialId;
                    String LBJCLID=BJFLXXXX.LinkedMaterialId;
                    string BJDHQLY=BJFLXXXX.QuoteAcquireSource;

                    #region 对报价单的每个物料信息重新获取价格
                    foreach(DataRow MYDR in PARS.Tables[0].Rows)
                    {
                        string BJMXZDXLXBH=MYDR["XLXSBJDMX_XLXHID"].ToString().Trim();
                        string BJMXZDXLGGID=MYDR["XLXSBJDMX_XLGGID"].ToString().Trim();
                        // XLBZID and DYDJID may hold several parts joined by "|", and only the
                        // part before the first "|" is used. For example, "A01|x" gives "A01", and
                        // a value without "|" is used whole.
                        string BJMXZDXLBZID=MYDR["XLXSBJDMX_XLBZID"].ToString().Trim().Split('|')[0].Trim();
                        string BJMXZDXLDYDJID=MYDR["XLXSBJDMX_DYDJID"].ToString().Trim().Split('|')[0].Trim();
                        string BJMXZDXLJLDW=MYDR["XLXSBJDMX_JLDW"].ToString().Trim();
                        string BJMXZDXLBJLY=MYDR["XLXSBJDMX_BJLY"].ToString().Trim();
                        string BJMXZDXLWGCPBZ=MYDR["XLXSBJDMX_WGCPBZ"].ToString().Trim();
                        string BJMXZDXLJGBBJ=MYDR["XLXSBJDMX_JGBBJ"].ToString().Trim();
                        string BJMXZDXLJGBJJ=MYDR["XLXSBJDMX_JGBJJ"].ToString().Trim();
                        string BJMXZDXLCLCB=MYDR["XLXSBJDMX_CLCB"].ToString().Trim();
                        string BJMXZDXLBJDHQCLCB=MYDR["XLXSBJDMX_BJDHQCLCB"].ToString().Trim();
                        
                        // Recomputes the row's base prices from the header (bill id, date,
                        // base-quote check, copper and aluminum prices, institution, source, class
                        // list, category) and the row's own keys. Options BJU003 and BJU018 are
                        // read from option group 100860000.
                        Dictionary<string,double> ResultRecord=XLBJDUtils.GetBJDMXBaseJG(txtBJDID.Text.Trim(),QuoteDate.Text.Trim(),BaseQuoteCheck.Checked,SalesDecimalPlaces,CopperPrice.Value.ToString().Trim(),AluminumPrice.Value.ToString().Trim(),GetOption(100860000,"BJU003"),GetOption(100860000,"BJU018"),InstitutionCombo.SelectedValue.Trim(),txtBJLY.Text.Trim(),ClassIdList.Text.Trim(),CategoryCombo.SelectedValue.Trim(),BJDHQLY,BJFLbTZCLHQ,TBJCLID,LBJCLID,BJMXZDXLXBH,BJMXZDXLGGID,BJMXZDXLBZID,BJMXZDXLDYDJID,BJMXZDXLJLDW,BJMXZDXLBJLY,BJMXZDXLWGCPBZ,BJMXZDXLJGBBJ,BJMXZDXLJGBJJ,BJMXZDXLCLCB,BJMXZDXLBJDHQCLCB);
                        MYDR["XLXSBJDMX_CLCB"]=ResultRecord["XLXSBJDMX_CLCB"];
                        MYDR["XLXSBJDMX_JGBJJ"]=ResultRecord["XLXSBJDMX_JGBJJ"];
                        MYDR["XLXSBJDMX_JGBBJ"]=ResultRecord["XLXSBJDMX_JGBBJ"];
                        // JGBBJTZ is reset to 'N' only when the row's source is neither "SSJGBBJ"
                        // nor "Y" and IsJGEJGB holds for the selected institution.
                        if(!BJMXZDXLBJLY.Equals("SSJGBBJ") && !BJMXZDXLBJLY.Equals("Y") && XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim())) 
                            MYDR["XLXSBJDMX_JGBBJTZ"]='N';
                        // Stamps the time the price-table price was refreshed, using the server
                        // clock's default string form.
                        MYDR["XLXSBJDMX_JGBBJGXSJ"]=MISproUtils.GetServerTime().ToString().Trim();
                        MYDR["XLXSBJDMX_BJDHQCLCB"]=ResultRecord["XLXSBJDMX_BJDHQCLCB"];
                        // BJDHQCLCBTZ is reset to 'N' after BJDHQCLCB is replaced with the fresh
                        // value.
                        MYDR["XLXSBJDMX_BJDHQCLCBTZ"]='N';
                        // When JZ01 is present, JZ02 through JZ20 are indexed directly as well.
                        // The twenty values are joined with "|" and a final "|0", giving 21
                        // fields.
                        if(ResultRecord.ContainsKey("JZ01"))
                        {
                            MYDR["UpdJJYZList"]=ResultRecord["JZ01"].ToString().Trim()+"|"+ResultRecord["JZ02"].ToString().Trim()+"|"+ResultRecord["JZ03"].ToString().Trim()+"|"+ResultRecord["JZ04"].ToString().Trim()+"|"+ResultRecord["JZ05"].ToString().Trim()+"|"+ResultRecord["JZ06"].ToString().Trim()+"|"+ResultRecord["JZ07"].ToString().Trim()+"|"+ResultRecord["JZ08"].ToString().Trim()+"|"+ResultRecord["JZ09"].ToString().Trim()+"|"+ResultRecord["JZ10"].ToString().Trim()+"|"+ResultRecord["JZ11"].ToString().Trim()+"|"+ResultRecord["JZ12"].ToString().Trim()+"|"+ResultRecord["JZ13"].ToString().Trim()+"|"+ResultRecord["JZ14"].ToString().Trim()+"|"+ResultRecord["JZ15"].ToString().Trim()+"|"+ResultRecord["JZ16"].ToString().Trim()+"|"+ResultRecord["JZ17"].ToString().Trim()+"|"+ResultRecord["JZ18"].ToString().Trim()+"|"+ResultRecord["JZ19"].ToString().Trim()+"|"+ResultRecord["JZ20"].ToString().Trim()+"|0";
                        }
                        else
                        {
                            // An empty list marks rows for which no JZ values came back.
                            MYDR["UpdJJYZList"]="";
                        }
                    }
                    #endregion
                    #region 重算整单缺失的字段数据

                    // Repricing runs after the base-price loop, so CalcRow sees the updated CLCB,
                    // JGBJJ and JGBBJ values.
                    Dictionary<string,string> TJYZIDXX=XLBJDUtils.GetTJYZIDXX("BJD");
                    Dictionary<string,string> YZZYZIDXX=XLBJDUtils.GetTYZZYZIDXX("BJD");
                    foreach(DataRow MYDR in PARS.Tables[0].Rows)
                    {
                        bEdited=true;
                        Dictionary<string,double> ResultRecord=CalcRow(MYDR,TJYZIDXX,YZZYZIDXX,BJFLXXXX.ProductQuoteDecimals);
                        MYDR["XLXSBJDMX_BJXJKD"]=ResultRecord["XLXSBJDMX_BJXJKD"].ToString();
                        MYDR["XLXSBJDMX_BJXJJJ"]=ResultRecord["XLXSBJDMX_BJXJJJ"].ToString();
                        MYDR["XJBJCE"]=ResultRecord["XJBJCE"].ToString();
                        MYDR["XLXSBJDMX_TZQCPBJ"]=ResultRecord["XLXSBJDMX_TZQCPBJ"].ToString();
                        // Same six-decimal format for TZCPBJ as on the grid path.
                        MYDR["XLXSBJDMX_TZCPBJ"]=ResultRecord["XLXSBJDMX_TZCPBJ"].ToString("F6");
                        MYDR["XLXSBJDMX_CPBJ"]=ResultRecord["XLXSBJDMX_CPBJ"].ToString();
                        MYDR["XLXSBJDMX_BJTJCZ"]="TJYZJS";
                        MYDR["XLXSBJDMX_TZQBJJE"]=ResultRecord["XLXSBJDMX_TZQBJJE"].ToString();
                        MYDR["XLXSBJDMX_BJJE"]=ResultRecord["XLXSBJDMX_BJJE"].ToString();
                        MYDR["TZHDJ"]=ResultRecord["TZHDJ"].ToString();
                        MYDR["XLXSBJDMX_JGBBJJCL"]=ResultRecord["XLXSBJDMX_JGBBJJCL"].ToString();
                        MYDR["XLXSBJDMX_JGBBJJCE"]=ResultRecord["XLXSBJDMX_JGBBJJCE"].ToString();
                        MYDR["XLXSBJDMX_CLCBJCL"]=ResultRecord["XLXSBJDMX_CLCBJCL"].ToString();
                        MYDR["XLXSBJDMX_CLCBJCLSDBZ"]="N";
                        MYDR["XLXSBJDMX_TZQZDXJ"]=ResultRecord["XLXSBJDMX_TZQZDXJ"].ToString();
                        MYDR["XLXSBJDMX_TZZDXJ"]=ResultRecord["XLXSBJDMX_TZZDXJ"].ToString();
                        MYDR["XLXSBJDMX_ZDXJ"]=ResultRecord["XLXSBJDMX_ZDXJ"].ToString();
                        MYDR["XLXSBJDMX_JSJG"]=ResultRecord["XLXSBJDMX_JSJG"].ToString();
                        MYDR["XLXSBJDMX_JSJJCL"]=ResultRecord["XLXSBJDMX_JSJJCL"].ToString();
                        MYDR["XLXSBJDMX_JSJJE"]=ResultRecord["XLXSBJDMX_JSJJE"].ToString();
                        MYDR["XLXSBJDMX_ZDXJJCL"]=ResultRecord["XLXSBJDMX_ZDXJJCL"].ToString();
                        MYDR["XLXSBJDMX_ZDXJJE"]=ResultRecord["XLXSBJDMX_ZDXJJE"].ToString();
                    }
                    // Rebinding replaces the grid's rows with PARS. This branch does not write
                    // JGBBJLJJCL whatever bEditJGBBJLJJCL is.
                    QuoteDetailGrid.DataSource=PARS;
                    QuoteDetailGrid.DataBind();
                    #endregion
                }
                // On the grid path at least one row exists, so bEdited is set. When no saved rows
                // load, bEdited stays false and no message appears.
                if(bEdited) ShowMessage("已根据所选"+sMsg+"重新计算了报价！");
                #endregion
            }
            #endregion
        }

        protected void cbxPJLX_SelectedIndexChanged(object sender, EventArgs e) 
        {
            // A bill type change reads table XLXSBJDYZZ1 for element "1" and is the only caller
            // that also rewrites JGBBJLJJCL.
            RefreshDetailByYZ("XLXSBJDYZZ1","PJLX","1","pPJLX",BillTypeComboBox.SelectedValue.Trim(),"付款方式",true);
        }
        protected void cbxFKQXNR_SelectedIndexChanged(object sender, EventArgs e) 
        {
            // A payment term change reads table XLXSBJDYZZ8 for element "8".
            RefreshDetailByYZ("XLXSBJDYZZ8","FKQXNR","8","pFKQXNR",PaymentTermCombo.SelectedValue.Trim(),"付款期限",false);
        }
        protected void cbxSYDWID_SelectedIndexChanged(object sender, EventArgs e) 
        {
            // A sales unit change reads table XLXSBJDYZZB for element "B".
            RefreshDetailByYZ("XLXSBJDYZZB","SYDWID","B","pSYDWID",SalesUnitComboBox.SelectedValue.Trim(),"销售单位",false);
        }
        /// <summary>
        /// On a budget node change, preselects the supplier from a price table that matches a route
        /// made only of that node.
        /// </summary>
        protected void cbxYSJDID_SelectedIndexChanged(object sender, EventArgs e) 
        {
            if(!IsPostBack)
                return ;
            if(ControlState == TControlState.Select)
                 return;

            // Category settings supply OutsourcedItemId, the item the price table is searched for.
            PricingCategoryInfo BJFLXXXX=XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            string ysxlid="";
            #region 获取最新运算路径
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder cmd=new SqlBuilder(DBERP);
            #region 获取当前所选节点的运算路径
            cmd.Clear();
            // Finds routes that are not disabled and whose every detail row is the chosen node. A
            // route that also contains any other node is excluded.
            cmd.Add(" select YSXL_YSXLID from YSXL ");
            cmd.Add(" left join YSXLMX on YSXLMX_YSXLID = YSXL_YSXLID  ");
            cmd.Add(" where isnull(YSXL_TYBZ,'N') <> 'Y' ");
            cmd.Add(" and exists(select 1 from YSXLMX where YSXLMX_YSXLID = YSXL_YSXLID and YSXLMX_YSJDID = :pYSXLMX_YSJDID) ");
            cmd.Add(" and not exists(select 1 from YSXLMX where YSXLMX_YSXLID = YSXL_YSXLID and YSXLMX_YSJDID <> :pYSXLMX_YSJDID) ");
            cmd.Add(" order by YSXL_YSXLID");
            cmd.ParamByName("pYSXLMX_YSJDID").Value=BudgetNodeCombo.SelectedValue.Trim();
            DataSet DS=DBERP.OpenDataSet(cmd);
            #endregion
            if(DS.Tables[0].Rows.Count>0)
            {
                // When several routes qualify, the lowest id is taken because of the ORDER BY.
                ysxlid=DS.Tables[0].Rows[0][0].ToString().Trim();
                cmd.Clear();
                // Looks for price tables of type YF for the outsourced item whose JJPC starts with
                // the route and the node, each right-padded to 10 characters. For example, route
                // "R1" and node "N5" give the pattern "R1        N5        %".
                cmd.Add(" select CHJJJGBMX_JGBBH from CHJJJGBMX ");
                cmd.Add(" left join CHJJJGB on CHJJJGB_JGBLX = CHJJJGBMX_JGBLX and CHJJJGB_JGBBH = CHJJJGBMX_JGBBH and CHJJJGB_JGBQH = CHJJJGBMX_JGBQH  ");
                cmd.Add("  where CHJJJGBMX_JGBLX = 'YF' ");
                cmd.Add("   and CHJJJGBMX_WLID =:pCHJJJGBMX_WLID and  CHJJJGBMX_JJPC like :pCHJJJGBMX_JJPC   ");
                // A table applies when it has started by now and has not yet ended, and a null end
                // date is treated as 9999-12-31.
                cmd.Add("    and CHJJJGB_KSRQ<=:pRQ and IsNull(CHJJJGB_JSRQ,Convert(DateTime,'9999-12-31'))>=:pRQ ");
                cmd.Add(" order by CHJJJGBMX_JGBBH");
                cmd.ParamByName("pCHJJJGBMX_WLID").Value=BJFLXXXX.OutsourcedItemId;
                cmd.ParamByName("pCHJJJGBMX_JJPC").Value=ysxlid.PadRight(10,' ')+BudgetNodeCombo.SelectedValue.Trim().PadRight(10,' ')+"%";
                cmd.ParamByName("pRQ").Value=DateTime.Now;
                DS=DBERP.OpenDataSet(cmd);
                if(DS.Tables[0].Rows.Count>0)
                {
                    // The lowest matching table number becomes the supplier selection. With no
                    // route or no table, the supplier is left as it was.
                    SupplierCombo.SelectedValue=DS.Tables[0].Rows[0][0].ToString().Trim();
                }
            }
            #endregion
        }

        #region 客户所在地选择
        /// <summary>
        /// A province change rebuilds the city list and clears the county list, then recomputes
        /// RegionIdField.
        /// </summary>
        protected  void cbxKHSZDPRO_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (! IsPostBack)
                return;
            //客户所在地
            cbxKHSZDCITY.ClearItems();
            // County items depend on the city, so they are cleared whenever the province changes.
            cbxKHSZDCOUNTY.ClearItems();
            cbxKHSZDCOUNTY.SelectedValue = "";
            if (! cbxKHSZDPRO.SelectedValue.Trim().Equals(""))
            {
                TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder cmd   = new SqlBuilder(DBERP);
                
                cmd.Clear();
                cmd.Add(" select XZQH_XZQHID,XZQH_CITY from XZQH where XZQH_FID = :pFID ");
                cmd.Add(" order by XZQH_XZQHID ");
                cmd.ParamByName("pFID").Value  = cbxKHSZDPRO.SelectedValue.Trim();
                DataSet DSTemp = DBERP.OpenDataSet(cmd);
                // A blank first item lets the city stay unselected.
                cbxKHSZDCITY.Items.Add(new ListItem("",""));
                if (DSTemp.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < DSTemp.Tables[0].Rows.Count;i++)
                    {
                        // Rows with a blank city name are skipped and add no items.
                        if (! DSTemp.Tables[0].Rows[i]["XZQH_CITY"].ToString().Trim().Equals(""))
                        {
                            cbxKHSZDCITY.Items.Add(new ListItem(DSTemp.Tables[0].Rows[i]["XZQH_CITY"].ToString().Trim(),DSTemp.Tables[0].Rows[i]["XZQH_XZQHID"].ToString().Trim()));
                        }
                    }
                    // When exactly one real city exists (two items counting the blank), it is
                    // selected and the county list is filled by calling the city handler directly.
                    // That handler ignores its sender and event arguments.
                    if (cbxKHSZDCITY.Items.Count == 2)
                    {
                        cbxKHSZDCITY.SelectedIndex = 1;
                        cbxKHSZDCITY_OnSelectedIndexChanged(null, null);
                    }
                }
            }
            else
            {
                // With no province chosen, the city selection is cleared too.
                cbxKHSZDCITY.SelectedValue = "";
            }

            // RegionIdField takes the most specific non-empty level: county, then city, then
            // province, else an empty string. The city handler repeats this same order, and both
            // copies must stay in step.
            if (! cbxKHSZDCOUNTY.SelectedValue.Trim().Equals(""))
            {
                RegionIdField.Value =  cbxKHSZDCOUNTY.SelectedValue.Trim();
            }
            else if (! cbxKHSZDCITY.SelectedValue.Trim().Equals(""))
            {
                RegionIdField.Value =  cbxKHSZDCITY.SelectedValue.Trim();
            }
            else if (! cbxKHSZDPRO.SelectedValue.Trim().Equals(""))
            {
                RegionIdField.Value =  cbxKHSZDPRO.SelectedValue.Trim();
            }
            else
            {
                RegionIdField.Value =  "";
            }
        }
        /// <summary>客户所在地区</summary>
        protected  void cbxKHSZDCITY_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The city handler rebuilds the county list from XZQH rows whose parent is the chosen
            // city. It runs on user changes and also when the province handler cascades a single
            // city.
            if (! IsPostBack)
                return;
            //客户所在地
            cbxKHSZDCOUNTY.ClearItems();
            if (! cbxKHSZDCITY.SelectedValue.Trim().Equals(""))
            {
                TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder cmd   = new SqlBuilder(DBERP);

                cmd.Clear();
                cmd.Add(" select XZQH_XZQHID,XZQH_COUNTY from XZQH where XZQH_FID = :pFID ");
                cmd.Add(" order by XZQH_XZQHID ");
                cmd.ParamByName("pFID").Value  = cbxKHSZDCITY.SelectedValue.Trim();
                DataSet DSTemp = DBERP.OpenDataSet(cmd);
                // A blank first item lets the county stay unselected.
                cbxKHSZDCOUNTY.Items.Add(new ListItem("",""));
                if (DSTemp.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < DSTemp.Tables[0].Rows.Count;i++)
                    {
                        // Rows with a blank county name are skipped, mirroring the city list.
                        if (! DSTemp.Tables[0].Rows[i]["XZQH_COUNTY"].ToString().Trim().Equals(""))
                        {
                            cbxKHSZDCOUNTY.Items.Add(new ListItem(DSTemp.Tables[0].Rows[i]["XZQH_COUNTY"].ToString().Trim(),DSTemp.Tables[0].Rows[i]["XZQH_XZQHID"].ToString().Trim()));
                        }
                    }
                    // A lone real county is selected automatically. There is no further level to
                    // cascade to.
                    if (cbxKHSZDCOUNTY.Items.Count == 2)
                    {
                        cbxKHSZDCOUNTY.SelectedIndex = 1;
                    }
                }
            }
            else
            {
                // With no city chosen, the county selection is cleared.
                cbxKHSZDCOUNTY.SelectedValue = "";
            }

            // Uses the same county, then city, then province order as the province handler, so
            // RegionIdField agrees whichever handler ran last.
            if (! cbxKHSZDCOUNTY.SelectedValue.Trim().Equals(""))
            {
                RegionIdField.Value =  cbxKHSZDCOUNTY.SelectedValue.Trim();
            }
            else if (! cbxKHSZDCITY.SelectedValue.Trim().Equals(""))
            {
                RegionIdField.Value =  cbxKHSZDCITY.SelectedValue.Trim();
            }
            else if (! cbxKHSZDPRO.SelectedValue.Trim().Equals(""))
            {
                RegionIdField.Value =  cbxKHSZDPRO.SelectedValue.Trim();
            }
            else
            {
                RegionIdField.Value =  "";
            }
        }
        #endregion
    }
}
